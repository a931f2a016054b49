/*
 * Checks the one-touch rotate recognizer. A touch swept a quarter circle of radius 100 around a
 * pivot at (0, 0), in 1001 steps, must total π/2 radians to two decimals. A 0.1 move must give no
 * rotation.
 */
using System;
using DigitalRubyShared;
using Xunit;

namespace Game.Tests
{
    public class RotateGestureTests
    {
        [Fact]
        public void QuarterTurnAroundPivotGivesHalfPi()
        {
            var r = new OneTouchRotateGestureRecognizer { AnglePointOverrideX = 0f, AnglePointOverrideY = 0f };
            for (int i = 0; i <= 1000; i++)
            {
                double a = Math.PI / 2 * i / 1000;
                r.ProcessTouches(new[] { new GestureTouch(100 * (float)Math.Cos(a), 100 * (float)Math.Sin(a)) });
            }
            Assert.Equal(Math.PI / 2, r.RotationRadians, 2);
        }

        [Fact]
        public void MoveUnderThresholdGivesZero()
        {
            var r = new OneTouchRotateGestureRecognizer();
            r.ProcessTouches(new[] { new GestureTouch(1f, 0f) });
            r.ProcessTouches(new[] { new GestureTouch(1f, 0.1f) });
            Assert.Equal(0f, r.RotationRadians);
        }
    }
}
