/*
 * Tests gestures in two ways: whole runs fed a timed input script (time, then move, down, up,
 * click, key or wheel) whose event lines are checked, and gesture handlers polled directly while
 * the mouse or touches change between bare frames. In the direct tests, frame counts decide the
 * gesture: a short press is a tap, a long one a hold, and movement makes it a swipe.
 */
using System.Linq;
using UnityEngine;
using WelmeVex.Gestures;
using WelmeVex.Host;
using Xunit;

namespace WelmeVex.Tests
{
    public class InputTests
    {
        [Fact]
        public void TapIsBroadcastExceptOverPauseButtonAndKeysAndButtonsFireTheirEvents()
        {
            // The press at (1830, 1010) lands on the pause button and must raise no event; the
            // press at (960, 540) dragged to (1800, 1000) ends there.
            var play = new Play(Play.TutorialsDone, null,
                "1.0 move 960 540", "1.0 down", "1.1 up",
                "1.5 move 1830 1010", "1.5 down", "1.6 up",
                "2.2 click Retry", "3.0 move 960 540", "3.0 down", "3.1 move 1800 1000", "3.2 up",
                "4.8 key Escape", "4.8 key S", "5 click Pause").Run(5.1f);

            Assert.True(play.Printed("event TouchTap at (960.0, 540.0)"));
            Assert.Equal(2, play.Lines.Count(line => line.Contains("event TouchStart")));
            Assert.True(play.Printed("event TouchEnd at (1800.0, 1000.0)"));
            Assert.DoesNotContain(play.Lines, line => line.Contains("event") && line.Contains("1830.0"));
            Assert.True(play.Printed("event ButtonCancel"));
            // Escape gives ButtonCancel, but the S key at 4.8 must not raise DevButtonShare.
            Assert.False(play.Printed("event DevButtonShare"));
            Assert.True(play.Printed("event ButtonClick"));
            // Retry is clicked mid-run, while it is hidden, and only logs "not shown".
            Assert.True(play.Printed("click Retry: not shown"));
            Assert.True(play.Printed("click Pause (scale 1.05 -> 1.00)"));
        }

        [Fact]
        public void ArrowKeyAndWheelEachZoomOnceOnDesktop()
        {
            var play = new Play(Play.TutorialsDone, null, "1.0 key UpArrow", "2.0 wheel -0.25", "3.0 wheel 0").Run(3.5f);

            var zooms = play.Lines.FindAll(line => line.Contains("event TouchZoom"));
            Assert.Equal(2, zooms.Count);
            // The arrow key zooms by -2% of Screen.height, and the wheel's -0.25 × 200 gives
            // -50.0; the 0 wheel step adds no third zoom.
            Assert.EndsWith($"zoom {-Screen.height * 0.02f:F1}", zooms[0]);
            Assert.EndsWith($"zoom {200 * -0.25f:F1}", zooms[1]);
        }

        [Fact]
        public void MouseTellsTapFromHoldAndSwipe()
        {
            Bare.Reset();
            var mouse = new MouseGestureHandler();
            Input.mousePosition = new Vector3(100f, 100f, 0f);

            Input.SetMouseButton(0, true);
            Assert.NotNull(mouse.GetTouchStart());
            // Six held frames are short of a hold, so the release counts as a tap.
            Bare.Frames(6);
            Assert.Null(mouse.GetTapHold());
            Input.SetMouseButton(0, false);
            Assert.NotNull(mouse.GetTap());
            Bare.Frames(1);

            Input.SetMouseButton(0, true);
            mouse.GetTouchStart();
            // Eighteen held frames make a hold, and the release then gives no tap.
            Bare.Frames(18);
            Assert.NotNull(mouse.GetTapHold());
            Input.SetMouseButton(0, false);
            Assert.Null(mouse.GetTap());
            Bare.Frames(1);

            Input.SetMouseButton(0, true);
            mouse.GetTouchStart();
            Bare.Frames(6);
            // Moving 60 after six frames is a move, and the release is a swipe of 60 lasting 6 ×
            // Game.FrameTime rather than a tap.
            Input.mousePosition = new Vector3(160f, 100f, 0f);
            Assert.Equal(60f, mouse.GetTouchMove().SwipeDelta.x);
            Assert.Null(mouse.GetTapHold());
            Input.SetMouseButton(0, false);
            Assert.Null(mouse.GetTap());
            Assert.Equal(60f, mouse.GetSwipe(0f).SwipeDelta.x);
            Assert.Equal(6 * Game.FrameTime, mouse.GetSwipe(0f).Duration, 3);
        }

        [Fact]
        public void TouchesTellTapFromHoldMoveAndPinch()
        {
            Bare.Reset();
            var touch = new TouchGestureHandler();
            Bare.Frames(1);

            Fingers(Finger(0, 100f, TouchPhase.Began));
            Assert.NotNull(touch.GetTouchStart());
            Bare.Frames(6);
            Fingers(Finger(0, 100f, TouchPhase.Ended));
            Assert.NotNull(touch.GetTap());

            Fingers(Finger(0, 100f, TouchPhase.Began));
            touch.GetTouchStart();
            // The touch hold is checked after 19 frames, one more than the mouse's 18.
            Bare.Frames(19);
            Fingers(Finger(0, 100f, TouchPhase.Stationary));
            Assert.NotNull(touch.GetTapHold());
            Fingers(Finger(0, 100f, TouchPhase.Ended));
            Assert.Null(touch.GetTap());

            Fingers(Finger(0, 100f, TouchPhase.Began));
            touch.GetTouchStart();
            Bare.Frames(1);
            // The Moved touch's deltaPosition of 60 matches its jump from 100 to 160.
            Fingers(Finger(0, 160f, TouchPhase.Moved, 60f));
            Assert.Equal(60f, touch.GetTouchMove().SwipeDelta.x, 3);
            Assert.Null(touch.GetTapHold());
            Fingers(Finger(0, 160f, TouchPhase.Ended));
            Assert.Null(touch.GetTap());
            Assert.Equal(60f, touch.GetSwipe().SwipeDelta.x, 3);

            // a second finger ends the first's gesture; spreading the two apart zooms
            Fingers(Finger(0, 150f, TouchPhase.Stationary), Finger(1, 250f, TouchPhase.Began));
            Assert.NotNull(touch.GetTouchEnd());
            Fingers(Finger(0, 100f, TouchPhase.Moved, -50f), Finger(1, 300f, TouchPhase.Moved, 50f));
            // With two fingers down there is no single-finger move; the spread grows from 100 (150
            // to 250) to 200 (100 to 300).
            Assert.Null(touch.GetTouchMove());
            Assert.Equal(300f, touch.GetZoom().ZoomDelta, 3);
        }

        /// <summary>
        /// Every touch sits at y 100 and reports one frame's deltaTime; dx is the horizontal delta,
        /// 0 unless given.
        /// </summary>
        static Touch Finger(int id, float x, TouchPhase phase, float dx = 0f) =>
            new Touch { fingerId = id, position = new Vector2(x, 100f), deltaPosition = new Vector2(dx, 0f), deltaTime = Game.FrameTime, phase = phase };

        /// <summary>
        /// Replaces the whole touch list, so fingers not passed are no longer down.
        /// </summary>
        static void Fingers(params Touch[] touches) => Input.touches = touches;
    }
}
