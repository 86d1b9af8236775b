/*
 * Declares the gesture queries an input backend must answer. It also provides a shared helper that
 * finds the 2D collider under a screen point.
 */
using WelmeVex.Data.EventData.Gesture;
using UnityEngine;

namespace WelmeVex.Gestures
{
    public abstract class GestureHandler
    {
        public abstract TouchData GetTouchStart();
        public abstract SwipeGestureData GetTouchMove();
        public abstract TouchData GetTouchEnd();
        public abstract ZoomGestureData GetZoom();
        public abstract SwipeGestureData GetSwipe(float minDistance);
        public abstract Vector3 GetTouchPosition();
        public abstract TouchData GetTap();
        public abstract TouchData GetTapHold();
        public abstract bool IsTouching { get; }
        public abstract bool GetSecondaryTap();
        public abstract Vector3 GetSecondaryTapPosition();

        protected GameObject GetObjectAtScreenPosition(Vector2 position)
        {
            // The depth is minus the camera's z, so the point lands on the z = 0 plane; a camera
            // at z -10 gives depth 10.
            Vector3 pos = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, -UnityEngine.Camera.main.transform.position.z));
            // A zero-direction ray tests only the point itself and picks up a 2D collider covering
            // it. The helper returns null when no collider covers the point.
            Collider2D hit = Physics2D.Raycast(pos, Vector2.zero).collider;
            return hit == null ? null : hit.gameObject;
        }
    }
}
