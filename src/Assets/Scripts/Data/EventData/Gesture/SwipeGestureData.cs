/*
 * Holds a swipe's pixel delta and duration and derives screen-relative, inch-based and velocity
 * views of it.
 */
using UnityEngine;

namespace WelmeVex.Data.EventData.Gesture
{
    public class SwipeGestureData
    {
        public Vector2 SwipeDelta;
        public float Duration;

        public Vector2 NormalizedSwipeDelta
        {
            get
            {
                // Fraction of the screen size: a 540 px horizontal drag on a 1080 px wide screen
                // gives x 0.5.
                return new Vector2(SwipeDelta.x / Screen.width, SwipeDelta.y / Screen.height);
            }
        }

        public Vector2 RealSwipeDelta
        {
            get
            {
                // Uses 200 when Screen.dpi reports 0 for an unknown density; the result is in
                // inches.
                float dpi = Screen.dpi > 0 ? Screen.dpi : 200f;

                return new Vector2(SwipeDelta.x / dpi, SwipeDelta.y / dpi);
            }
        }

        public Vector2 Velocity
        {
            get
            {
                // Screen fractions per second; a zero Duration returns zero instead of dividing by
                // zero.
                return Duration > 0 ? NormalizedSwipeDelta / Duration : Vector2.zero;
            }
        }
    }
}
