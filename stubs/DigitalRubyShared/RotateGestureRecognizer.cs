// Small stand-in replacement for the outside gesture library's rotate recognizer, written for this project.
using System;
using System.Collections.Generic;

namespace DigitalRubyShared
{
    /// <summary>
    /// Holds only a position, unlike the library's touch, which also carries an id and the previous
    /// position.
    /// </summary>
    public class GestureTouch
    {
        public float X;
        public float Y;

        public GestureTouch(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Unlike the library's recognizer, this one has no states or callbacks: the caller passes each
    /// frame's touches to ProcessTouches and then reads RotationRadians.
    /// </summary>
    public class RotateGestureRecognizer
    {
        private float startX, startY, startAngle;
        private bool hasStart, started;

        public int MaximumNumberOfTouchesToTrack { get; set; } = 2;
        public float ThresholdUnits { get; set; }
        public float AngleThreshold { get; set; }
        public List<GestureTouch> CurrentTrackedTouches { get; } = new List<GestureTouch>();
        public float DistanceX { get; private set; }
        public float DistanceY { get; private set; }
        public float RotationRadians { get; private set; }

        protected virtual float CurrentAngle()
        {
            return (float)Math.Atan2(DistanceY, DistanceX);
        }

        public void ProcessTouches(IEnumerable<GestureTouch> touches)
        {
            List<GestureTouch> t = CurrentTrackedTouches;
            t.Clear();
            foreach (GestureTouch touch in touches)
            {
                if (t.Count < MaximumNumberOfTouchesToTrack)
                {
                    t.Add(touch);
                }
            }
            if (t.Count == 0)
            {
                hasStart = started = false;
                DistanceX = DistanceY = RotationRadians = 0.0f;
                return;
            }
            if (!hasStart)
            {
                hasStart = true;
                startX = t[0].X;
                startY = t[0].Y;
            }
            float moveX = t[0].X - startX, moveY = t[0].Y - startY;
            DistanceX = t.Count == 1 ? moveX : t[1].X - t[0].X;
            DistanceY = t.Count == 1 ? moveY : t[1].Y - t[0].Y;
            if (!started)
            {
                if (MathF.Sqrt(moveX * moveX + moveY * moveY) < ThresholdUnits)
                {
                    return;
                }
                started = true;
                startAngle = CurrentAngle();
            }
            float delta = CurrentAngle() - startAngle;
            while (delta > MathF.PI)
            {
                delta -= 2.0f * MathF.PI;
            }
            while (delta <= -MathF.PI)
            {
                delta += 2.0f * MathF.PI;
            }
            RotationRadians = Math.Abs(delta) >= AngleThreshold ? delta : 0.0f;
        }
    }
}
