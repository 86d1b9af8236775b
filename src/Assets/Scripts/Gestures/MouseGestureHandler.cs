/*
 * Answers the gesture queries from desktop input: the left mouse button stands in for a touch, and
 * the arrow keys, a right-button drag and the scroll wheel produce zoom. Each query returns one of
 * a few reused data objects, so a returned value is overwritten by the next call and must be
 * copied if kept. Tap, tap-hold and swipe all measure against _touchStart. GetTouchStart must
 * therefore be polled on the press frame for them to use the current press.
 */
using WelmeVex.Data.EventData.Gesture;
using WelmeVex.Helpers;
using UnityEngine;

namespace WelmeVex.Gestures
{
    public class MouseGestureHandler : GestureHandler
    {
        private readonly ZoomGestureData _zoomGestureData = new ZoomGestureData();
        private readonly SwipeGestureData _swipeGestureData = new SwipeGestureData();
        private readonly SwipeGestureData _moveGestureData = new SwipeGestureData();
        private readonly TouchData _touchStart = new TouchData();
        private readonly TouchData _touchMove = new TouchData();
        private readonly TouchData _touchEnd = new TouchData();
        private readonly TouchData _tap = new TouchData();
        /// <summary>
        /// Mouse position on the previous frame of a right-button drag; each frame's vertical
        /// change becomes zoom.
        /// </summary>
        private Vector3 _previousRightMouse;
        private Vector2 _startSwipe;

        public override bool IsTouching
        {
            get
            {
                return Input.GetMouseButton(0);
            }
        }

        public override TouchData GetTouchStart()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _touchStart.Position = Input.mousePosition;
                _touchMove.Position = Input.mousePosition;
                // Move timing uses Time.time, which follows Time.timeScale. Start timing uses
                // realtimeSinceStartup, so tap and swipe durations ignore slow motion or pause.
                _touchMove.Time = Time.time;
                _touchStart.Time = Time.realtimeSinceStartup;
                return _touchStart;
            }

            return null;
        }

        public override SwipeGestureData GetTouchMove()
        {
            if (Input.GetMouseButton(0))
            {
                // Delta since the last reported move position: moving from (100,200) to (130,200)
                // gives (30,0).
                _moveGestureData.SwipeDelta = (Vector2)Input.mousePosition - _touchMove.Position;
                _moveGestureData.Duration = Time.time - _touchMove.Time;

                // Time advances on every held poll even without movement, so Duration covers only
                // the span since the previous poll.
                _touchMove.Time = Time.time;

                // A held but motionless mouse returns null rather than a zero delta.
                if (_moveGestureData.SwipeDelta.magnitude > 0)
                {
                    _touchMove.Position = Input.mousePosition;
                    return _moveGestureData;
                }
            }

            return null;
        }

        public override TouchData GetTouchEnd()
        {
            if (Input.GetMouseButtonUp(0))
            {
                _touchEnd.Position = Input.mousePosition;
                return _touchEnd;
            }

            return null;
        }

        public override ZoomGestureData GetZoom()
        {
            // Sources are checked in order (Up, Down, right-drag, scroll wheel), and the first
            // active one wins without the later ones being read.
            if (Input.GetKey(KeyCode.UpArrow))
            {
                // Arrow keys give a fixed step of 2% of screen height per frame: Up is negative
                // and Down positive, for example 20 on a 1000 px tall screen.
                _zoomGestureData.ZoomDelta = -Screen.height * 0.02f;
                return _zoomGestureData;
            }

            if (Input.GetKey(KeyCode.DownArrow))
            {
                _zoomGestureData.ZoomDelta = Screen.height * 0.02f;
                return _zoomGestureData;
            }

            // The press frame only records the start point and returns no zoom. Later frames of
            // the drag produce zoom from vertical movement.
            if (Input.GetMouseButtonDown(1))
            {
                _previousRightMouse = Input.mousePosition;
            }
            else if (Input.GetMouseButton(1))
            {
                // Moving the mouse up makes the delta negative, the same sign as the Up arrow; 10
                // px up gives -10 times MouseZoomFactor.
                _zoomGestureData.ZoomDelta = (_previousRightMouse.y - Input.mousePosition.y) * Constants.Camera.MouseZoomFactor;
                _previousRightMouse = Input.mousePosition;
                return _zoomGestureData;
            }

            // Reads the Input Manager's scroll wheel axis; zero means no scroll this frame.
            float scrollWheel = Input.GetAxis("Mouse ScrollWheel");
            if (scrollWheel != 0f)
            {
                _zoomGestureData.ZoomDelta = Constants.Camera.ScrollWheelZoomFactor * scrollWheel;
                return _zoomGestureData;
            }

            return null;
        }

        public override SwipeGestureData GetSwipe(float minDistance = 0f)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Vector2 delta = (Vector2)Input.mousePosition - _touchStart.Position;
                // Measured on release as a straight line from the press point, so a drag that ends
                // near its start is not a swipe, whatever path it took. A minDistance of 0 falls
                // back to UIHelper.SwipeDistance.
                if (delta.magnitude > (minDistance > 0f ? minDistance : UIHelper.SwipeDistance))
                {
                    _swipeGestureData.SwipeDelta = delta;
                    // Duration spans press to release in real time; pressed at 5.2 s and released
                    // at 5.5 s gives 0.3.
                    _swipeGestureData.Duration = Time.realtimeSinceStartup - _touchStart.Time;

                    return _swipeGestureData;
                }
            }

            return null;
        }

        /// <summary>
        /// The mouse backend never reports a secondary tap, and its position is reported as zero.
        /// </summary>
        public override bool GetSecondaryTap()
        {
            return false;
        }

        public override Vector3 GetSecondaryTapPosition()
        {
            return Vector3.zero;
        }

        public override TouchData GetTap()
        {
            if (Input.GetMouseButtonUp(0))
            {
                float mag = ((Vector2)Input.mousePosition - _touchStart.Position).magnitude;
                // A tap needs a release closer than SwipeDistance to the press point, within
                // MaxTapDuration of it. A drag of exactly SwipeDistance is neither a tap nor a
                // default-threshold swipe.
                if (mag < UIHelper.SwipeDistance && Time.realtimeSinceStartup - _touchStart.Time <= Constants.UI.MaxTapDuration)
                {
                    // Reports the release position, not the press position.
                    _tap.Position = Input.mousePosition;
                    return _tap;
                }
            }

            return null;
        }

        public override TouchData GetTapHold()
        {
            if (Input.GetMouseButton(0))
            {
                float mag = ((Vector2)Input.mousePosition - _touchStart.Position).magnitude;
                // Tap-hold is the held-button counterpart of a tap: still inside SwipeDistance but
                // past MaxTapDuration. It returns on every such frame, not just once.
                if (mag < UIHelper.SwipeDistance && Time.realtimeSinceStartup - _touchStart.Time > Constants.UI.MaxTapDuration)
                {
                    // Returns the start record, so Position is where the press began.
                    return _touchStart;
                }
            }

            return null;
        }

        public override Vector3 GetTouchPosition()
        {
            // Screen pixel position with z 0, read even when no button is held.
            return Input.mousePosition;
        }
    }
}
