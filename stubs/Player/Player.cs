// Stand-in for the engine's player: loads the scene, runs frames of 1/60 s, turns typed commands
// into input and prints what the screen shows. Not part of the game.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Each Engine.Frame call here is given this same step whatever real time passes, so one second
    /// is 60 frames; in Unity the time of a frame varies.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        Run(Console.In, Console.Out);
        PlayerPrefs.Save();
    }

    /// <summary>Loads the scene as the player starts it, and runs its first frame.</summary>
    public static void Start()
    {
        Application.platform = RuntimePlatform.Android;
        Engine.LoadScene(Scene.Build);
        Engine.Frame(FrameTime);
    }

    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            output.WriteLine("> " + line.Trim());
            try { Command(w, output); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                output.WriteLine("Commands: tap NAME [N], swipe up|down|left|right, key KEY, joystick X Y, wait SECONDS, look");
            }
        }
    }

    static void Command(string[] w, TextWriter output)
    {
        switch (w[0])
        {
            case "tap": Tap(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
            case "swipe": Swipe(w[1]); break;
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
            case "joystick": Joystick(float.Parse(w[1]), float.Parse(w[2])); break;
            case "wait": Wait(float.Parse(w[1])); break;
            case "look": output.Write(Look()); break;
            default: throw new FormatException();
        }
    }

    public static void Wait(float seconds)
    {
        // Seconds are rounded to whole frames: wait 0.5 runs 30 frames and wait 0.005 runs none.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Engine.Frame(FrameTime);
    }

    /// <summary>The Nth active object of that name: a UI button is clicked, anything else touched where the screen shows it.</summary>
    public static void Tap(string name, int n = 1)
    {
        GameObject go = Engine.Objects.Where(o => o.name == name).ElementAtOrDefault(n - 1);
        if (go == null)
        {
            Console.WriteLine("No active object named " + name);
            return;
        }
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            if (button.interactable) button.onClick.Invoke();
            Engine.Frame(FrameTime);
            return;
        }
        Vector3 pos = go.transform.position;
        if (go.GetComponent<RectTransform>() == null)
        {
            Camera cam = OnScreen(pos);
            if (cam == null)
            {
                Console.WriteLine(name + " is on no camera's screen");
                return;
            }
            pos = cam.WorldToScreenPoint(pos);
        }
        Input.SetTouch(new Touch { phase = TouchPhase.Began, position = pos });
        Engine.Frame(FrameTime);
        Input.SetTouch(new Touch { phase = TouchPhase.Ended, position = pos });
        Engine.Frame(FrameTime);
    }

    /// <summary>A one-finger drag of 150 pixels over four frames, then the release.</summary>
    public static void Swipe(string direction)
    {
        // The drag starts at the screen's centre, 640 by 360, and moves 50 pixels a frame for
        // three frames, so swipe up ends at 640, 510.
        var step = direction switch
        {
            "up" => new Vector2(0, 50), "down" => new Vector2(0, -50),
            "left" => new Vector2(-50, 0), "right" => new Vector2(50, 0),
            _ => throw new FormatException()
        };
        var pos = new Vector2(640, 360);
        Input.SetTouch(new Touch { phase = TouchPhase.Began, position = pos });
        Engine.Frame(FrameTime);
        for (int i = 0; i < 3; i++)
        {
            pos += step;
            Input.SetTouch(new Touch { phase = TouchPhase.Moved, position = pos, deltaPosition = step });
            Engine.Frame(FrameTime);
        }
        Input.SetTouch(new Touch { phase = TouchPhase.Ended, position = pos });
        Engine.Frame(FrameTime);
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Frame(FrameTime);
        Engine.Frame(FrameTime);
    }

    /// <summary>Pushes the joystick to (x, y) through its pointer handlers; (0, 0) lets go.</summary>
    public static void Joystick(float x, float y)
    {
        GameObject bg = Engine.Objects.FirstOrDefault(o => o.name == "BackgroundImage");
        if (bg == null)
        {
            Console.WriteLine("The joystick is not on screen");
            return;
        }
        var stick = bg.GetComponent<VirtualJoystick>();
        var rt = bg.GetComponent<RectTransform>();
        var ped = new PointerEventData { position = (Vector2)rt.position + new Vector2(x * rt.rect.width / 2, y * rt.rect.height / 2) };
        // Zero on both axes always means letting go, so the stick can't be held pressed at its
        // exact centre.
        if (x == 0 && y == 0) ((IPointerUpHandler)stick).OnPointerUp(ped);
        else
        {
            ((IPointerDownHandler)stick).OnPointerDown(ped);
            ((IDragHandler)stick).OnDrag(ped);
        }
        Engine.Frame(FrameTime);
    }

    /// <summary>What the screen shows: cameras, UI, 3D buttons, moving objects and sounds.</summary>
    public static string Look()
    {
        var s = new StringBuilder();
        s.AppendLine("cameras: " + string.Join(", ", Engine.All<Camera>().Where(c => c.enabled).Select(c => c.name)));
        foreach (GameObject o in Engine.Objects.Where(o => o.GetComponent<RectTransform>() != null))
        {
            var text = o.GetComponent<Text>();
            var button = o.GetComponent<Button>();
            var image = o.GetComponent<Image>();
            var rt = o.GetComponent<RectTransform>();
            string shown = text != null ? "\"" + text.text + "\"" : "";
            if (button != null) shown += button.interactable ? " [button]" : " [button, disabled]";
            if (image != null) shown += $" {image.color} width {rt.rect.width:0.#} at {rt.anchoredPosition}";
            if (shown != "") s.AppendLine($"  {o.name} {shown.Trim()}");
        }
        foreach (LevelButton b in Engine.All<LevelButton>().Where(b => OnScreen(b.transform.position) != null))
            s.AppendLine($"  3D {b.name} level {b.level} {b.GetComponent<MeshRenderer>().material.name}");
        foreach (Rigidbody rb in Engine.All<Rigidbody>())
            s.AppendLine($"  {rb.name} at {rb.transform.position} heading {rb.transform.rotation.eulerAngles.y:0} speed {rb.velocity.magnitude:0.#}");
        foreach (AudioSource a in Engine.All<AudioSource>().Where(a => a.isPlaying))
            s.AppendLine($"  sound {a.clip.name} ({a.name})");
        return s.ToString();
    }

    /// <summary>The enabled camera whose screen shows the point, if any.</summary>
    static Camera OnScreen(Vector3 p) => Engine.All<Camera>().FirstOrDefault(c =>
    {
        Vector3 sp = c.WorldToScreenPoint(p);
        // The screen is taken as a fixed 1280 by 720 pixels, whatever window a real device has.
        return c.enabled && sp.z > 0 && sp.x >= 0 && sp.x <= 1280 && sp.y >= 0 && sp.y <= 720;
    });
}
