// Stand-in for Unity's built-in components that the game's scripts use. Nothing is drawn or heard:
// each keeps the state the scripts read, and the animator sends its clips' events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The screen is always 1280 by 720 here, while Unity uses the size of the real window.
        /// </summary>
        internal const float ScreenWidth = 1280, ScreenHeight = 720;

        public float fieldOfView { get; set; } = 60;

        float HalfHeight => (float)Math.Tan(fieldOfView * Math.PI / 360);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = (pos.x / ScreenWidth * 2 - 1) * HalfHeight * ScreenWidth / ScreenHeight;
            float y = (pos.y / ScreenHeight * 2 - 1) * HalfHeight;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }

        /// <summary>Screen pixels from the bottom left, and the distance in front of the camera as z.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float x = l.x / l.z / (HalfHeight * ScreenWidth / ScreenHeight);
            float y = l.y / l.z / HalfHeight;
            return new Vector3((x + 1) / 2 * ScreenWidth, (y + 1) / 2 * ScreenHeight, l.z);
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    /// <summary>Plays the named clip of those it holds, sending each of the clip's events to its own object.</summary>
    public class Animator : Behaviour
    {
        public List<AnimationClip> clips { get; set; } = new List<AnimationClip>();

        AnimationClip current;
        float time;
        int next;

        public void Play(string stateName)
        {
            current = clips.Find(c => c.name == stateName);
            if (current is null) Debug.LogWarning("Animator: state " + stateName + " not found");
            time = 0;
            next = 0;
        }

        internal void Advance(float dt)
        {
            if (current is null) return;
            time += dt;
            AnimationClip clip = current;
            while (next < clip.events.Length && clip.events[next].time <= time && current == clip)
            {
                AnimationEvent e = clip.events[next++];
                gameObject.SendMessage(e.functionName, e.intParameter);
            }
            if (time >= clip.length && current == clip) current = null;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds; 0 plays until stopped.</summary>
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float startedAt = float.NaN;

        public AudioClip clip { get; set; }

        public void Play() => startedAt = Time.time;
        public void Stop() => startedAt = float.NaN;

        /// <summary>
        /// There is no loop setting: a clip longer than 0 stops counting as playing once its length
        /// has passed since Play, while Unity can loop it.
        /// </summary>
        public bool isPlaying =>
            !float.IsNaN(startedAt) && clip is not null && (clip.length == 0 || Time.time - startedAt < clip.length);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Stays playing until Stop, whereas Unity's particle system ends by itself after its
        /// duration when it is not looping.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1;
    }
}
