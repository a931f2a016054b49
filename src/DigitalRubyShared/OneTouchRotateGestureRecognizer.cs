using System;

namespace DigitalRubyShared
{
    /// <summary>
    /// A one finger rotate gesture recognizer
    /// </summary>
    public class OneTouchRotateGestureRecognizer : RotateGestureRecognizer
    {
        /// <summary>
        /// X point to override threshold location, all other points rotate around this axis
        /// </summary>
        public float AnglePointOverrideX = float.MinValue;

        /// <summary>
        /// Y point to override threshold location, all other points rotate around this axis
        /// </summary>
        public float AnglePointOverrideY = float.MinValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public OneTouchRotateGestureRecognizer() : base()
        {
            // One finger only. AngleThreshold 0 means any angle change counts once the 0.15 unit
            // movement threshold is passed.
            MaximumNumberOfTouchesToTrack = 1;
            ThresholdUnits = 0.15f;
            AngleThreshold = 0.0f;
        }

        protected override float CurrentAngle()
        {
            // override center of the angle, rotate around the desired point
            // helpful for example when you want to rotate around the player, but the player is not
            //  in the center of the screen
            if (AnglePointOverrideX != float.MinValue && AnglePointOverrideY != float.MinValue && CurrentTrackedTouches.Count != 0)
            {
                GestureTouch touch = CurrentTrackedTouches[0];
                // The result is in radians, in the range (-π, π], measured from the pivot to the
                // tracked touch.
                return (float)Math.Atan2(touch.Y - AnglePointOverrideY, touch.X - AnglePointOverrideX);
            }
            else
            {
                return (float)Math.Atan2(DistanceY, DistanceX);
            }
        }
    }
}
