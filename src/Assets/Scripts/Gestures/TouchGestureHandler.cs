/*
 * Turns Unity touch input into gestures that callers poll each frame: start, move, end, tap, hold,
 * secondary tap, pinch zoom and swipe. Fingers with ids 0 and 1 are found by scanning
 * Input.touches, and each query returns a reused result object, or null when its gesture is not
 * happening this frame. GetTouchStart records the start position and real time in _touchStart, and
 * GetTap, GetTapHold and GetSwipe measure against that record. GetTouchStart must therefore be
 * polled on the frame a touch begins, or those later checks use an older start.
 */
using WelmeVex.Data.EventData.Gesture;
using WelmeVex.Helpers;
using UnityEngine;

namespace WelmeVex.Gestures
{
    public class TouchGestureHandler : GestureHandler
    {
        /// <summary>
        /// These result objects are shared and rewritten in place on each matching call, so a
        /// caller that keeps one sees it change on the next successful query of the same kind.
        /// </summary>
        private readonly ZoomGestureData _zoomGestureData = new ZoomGestureData();
        private readonly SwipeGestureData _swipeGestureData = new SwipeGestureData();
        private readonly SwipeGestureData _moveGestureData = new SwipeGestureData();
        private readonly TouchData _touchStart = new TouchData();
        private readonly TouchData _touchEnd = new TouchData();
        private readonly TouchData _tap = new TouchData();

        private Touch FirstTouch
        {
            get { return GetTouchWithId(0); }
        }

        private Touch SecondTouch
        {
            get { return GetTouchWithId(1); }
        }

        private bool HasFirstTouch
        {
            get { return HasTouchWithId(0); }
        }

        private bool HasSecondTouch
        {
            get { return HasTouchWithId(1); }
        }

        private float FirstTouchTotalDeltaTime
        {
            get
            {
                if (_touchStart != null)
                {
                    // Uses real time, so a time scale of zero (for example while paused) does not
                    // stop tap and hold timing.
                    return Time.realtimeSinceStartup - _touchStart.Time;
                }

                return 0;
            }
        }

        private Vector2 FirstTouchTotalDeltaPosition
        {
            get
            {
                if (_touchStart != null && HasFirstTouch)
                {
                    return FirstTouch.position - _touchStart.Position;
                }

                return Vector2.zero;
            }
        }

        // Calculate the deltaPosition in the current frame.
        private Vector2 FirstTouchDeltaPosition
        {
            get
            {
                if (HasFirstTouch && FirstTouch.deltaTime > 0)
                {
                    // Touch.deltaPosition covers the time since the touch last changed
                    // (Touch.deltaTime), which can differ from the frame time, so the delta is
                    // rescaled to one frame: deltaPosition (12,0), deltaTime 0.032 and
                    // unscaledDeltaTime 0.016 give (6,0). A deltaTime of zero returns zero instead
                    // of dividing by it.
                    return FirstTouch.deltaPosition * Time.unscaledDeltaTime / FirstTouch.deltaTime;
                }

                return Vector2.zero;
            }
        }

        private Vector2 SecondTouchDeltaPosition
        {
            get
            {
                if (HasSecondTouch && SecondTouch.deltaTime > 0)
                {
                    return SecondTouch.deltaPosition * Time.unscaledDeltaTime / SecondTouch.deltaTime;
                }

                return Vector2.zero;
            }
        }

        public override bool IsTouching
        {
            get { return HasFirstTouch; }
        }

        public override TouchData GetTouchStart()
        {
            if (HasFirstTouch)
            {
                Touch touch = FirstTouch;

                if (touch.phase == TouchPhase.Began)
                {
                    _touchStart.Position = touch.position;
                    _touchStart.Time = Time.realtimeSinceStartup;
                    return _touchStart;
                }
            }

            return null;
        }

        public override SwipeGestureData GetTouchMove()
        {
            // Only reports single-finger drags; once finger 1 is down, movement is left to
            // GetZoom.
            if (HasFirstTouch && !HasSecondTouch)
            {
                if (FirstTouch.phase == TouchPhase.Moved)
                {
                    _moveGestureData.SwipeDelta = FirstTouchDeltaPosition;
                    // Duration is the touch's own deltaTime, not the frame time used to rescale
                    // SwipeDelta.
                    _moveGestureData.Duration = FirstTouch.deltaTime;
                    return _moveGestureData;
                }
            }

            return null;
        }

        public override TouchData GetTouchEnd()
        {
            if (HasFirstTouch)
            {
                Touch touch = FirstTouch;

                // A second finger landing also ends the single-finger interaction, reported at
                // finger 0's current position, even though finger 0 is still down.
                if ((touch.phase == TouchPhase.Ended) ||
                    (HasSecondTouch && SecondTouch.phase == TouchPhase.Began))
                {
                    _touchEnd.Position = touch.position;
                    return _touchEnd;
                }
            }

            return null;
        }

        public override TouchData GetTap()
        {
            // Check that we tapped without moving.
            if (HasFirstTouch && FirstTouch.phase == TouchPhase.Ended)
            {
                float totalDeltaTime = FirstTouchTotalDeltaTime;

                // Needs total movement under the swipe distance and a press of at most
                // MaxTapDuration (0.25 s). A lift after 0.27 s without moving is neither a tap nor
                // a hold, because a hold starts only after 0.3 s.
                if (FirstTouchTotalDeltaPosition.magnitude < UIHelper.SwipeDistance && totalDeltaTime <= Constants.UI.MaxTapDuration)
                {
                    _tap.Position = FirstTouch.position;
                    return _tap;
                }
            }

            return null;
        }

        public override TouchData GetTapHold()
        {
            // Check that we tapped without moving.
            if (HasFirstTouch)
            {
                float totalDeltaTime = FirstTouchTotalDeltaTime;

                // The phase is not checked, so this fires on every frame after 0.3 s of holding
                // still, including the frame the finger lifts. It returns the start record, so the
                // position is where the press began.
                if (FirstTouchTotalDeltaPosition.magnitude < UIHelper.SwipeDistance && totalDeltaTime > Constants.UI.HoldMinimumDuration)
                {
                    return _touchStart;
                }
            }

            return null;
        }

        public override bool GetSecondaryTap()
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                // Any finger other than id 0 counts, but only on the frame it begins.
                if (Input.touches[i].fingerId > 0 && Input.touches[i].phase == TouchPhase.Began)
                {
                    return true;
                }
            }

            return false;
        }

        public override Vector3 GetSecondaryTapPosition()
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                if (Input.touches[i].fingerId > 0 && Input.touches[i].phase == TouchPhase.Began)
                {
                    return Input.touches[i].position;
                }
            }

            // Vector3.zero is returned both when no secondary finger began and when one began
            // exactly at the origin.
            return Vector3.zero;
        }

        public override ZoomGestureData GetZoom()
        {
            if (HasFirstTouch && HasSecondTouch)
            {
                if (FirstTouch.phase == TouchPhase.Moved || SecondTouch.phase == TouchPhase.Moved)
                {
                    float currentMag = (SecondTouch.position - FirstTouch.position).magnitude;
                    // The previous frame's finger positions are rebuilt by subtracting each
                    // finger's per-frame delta from its current position.
                    float lastMag = (SecondTouch.position - SecondTouchDeltaPosition - (FirstTouch.position - FirstTouchDeltaPosition)).magnitude;
                    // With the negative TouchZoomFactor (-3), fingers moving from 100 to 110 apart
                    // give -3 * (100 - 110) = 30, so spreading yields a positive ZoomDelta and
                    // pinching a negative one.
                    _zoomGestureData.ZoomDelta = Constants.Camera.TouchZoomFactor * (lastMag - currentMag);
                    return _zoomGestureData;
                }
            }

            return null;
        }

        public override SwipeGestureData GetSwipe(float minDistance = 0.0f)
        {
            if (HasFirstTouch)
            {
                // A start record that someone marked Handled suppresses the swipe for this touch.
                if (FirstTouch.phase == TouchPhase.Ended && !_touchStart.Handled)
                {
                    // A minDistance of 0 or less falls back to UIHelper.SwipeDistance. The test is
                    // strictly greater, while GetTap tests strictly less, so a move of exactly
                    // that distance is neither a swipe nor a tap.
                    if (FirstTouchTotalDeltaPosition.magnitude > (minDistance > 0f ? minDistance : UIHelper.SwipeDistance))
                    {
                        _swipeGestureData.SwipeDelta = FirstTouchTotalDeltaPosition;
                        _swipeGestureData.Duration = FirstTouchTotalDeltaTime;
                        return _swipeGestureData;
                    }
                }
            }

            return null;
        }

        public override Vector3 GetTouchPosition()
        {
            if (HasFirstTouch)
            {
                return FirstTouch.position;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Matches on fingerId, not array position, so if finger 0 lifts while finger 1 stays down,
        /// finger 1 is still not treated as the first touch. When no touch has the id, the result
        /// is default(Touch), which is why callers check HasTouchWithId first.
        /// </summary>
        private Touch GetTouchWithId(int id)
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Touch touch = Input.touches[i];
                if (touch.fingerId == id)
                {
                    return touch;
                }
            }

            return default(Touch);
        }

        private bool HasTouchWithId(int id)
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Touch touch = Input.touches[i];
                if (touch.fingerId == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
