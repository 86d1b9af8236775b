/*
 * Polls a gesture handler each frame and republishes its gestures as global touch events,
 * filtering touches that begin over UI tagged UIBlock. A touch start is accepted only when
 * unblocked, and taps need an accepted start. Moves and zooms always pass, and an end clears the
 * touch state. The handler is chosen on the first Update (touch on mobile, mouse elsewhere), and
 * Current exposes the instance.
 */
#region Using Directives


using WelmeVex.Components;
using WelmeVex.Components.Managers;
using WelmeVex.Data.EventData.Gesture;
using WelmeVex.Gestures;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

using UnityEngine;
using UnityEngine.EventSystems;

#endregion

namespace WelmeVex.Managers
{
	public class TouchManager : BaseComponent
	{
		#region Instance

		public static TouchManager		Current;

        #endregion

        #region Members

		private GestureHandler			_gestureHandler;
		
		private float 					totalX;

		private Vector2 				TouchMoveDelta;

		/// <summary>
		/// Caches the UI raycast for one frame; Update resets it to Unchecked each frame, so at
		/// most one UI query runs per frame.
		/// </summary>
		private BlockState              blockState;
		private	TouchData				TouchStart;

		private	bool					hasTouchStart;
		private	bool					holding;
        #endregion

        #region Accessors

        public bool IsTouching
		{
			get
			{
				return this._gestureHandler.IsTouching;
			}
		}

		public Vector3 TouchPosition
		{
			get { return this._gestureHandler.GetTouchPosition(); }
		}
        #endregion

        #region Methods

        protected override void Awake ()
		{
			Current = this;
		}
		
		private void SetGestureHandler ()
		{
			if (Application.isMobilePlatform)
			{
				this._gestureHandler = new TouchGestureHandler ();
			}
			else
			{
				this._gestureHandler = new MouseGestureHandler ();
			}
		}
		
		private void Update ()
		{
			if (this._gestureHandler == null)
			{
				this.SetGestureHandler ();
			}
				
			var touchStart = this._gestureHandler.GetTouchStart ();
			this.blockState = BlockState.Unchecked;

			if (touchStart != null)
			{
				this.hasTouchStart = this.IsUIUnblocked(this._gestureHandler.GetTouchPosition());

				if (this.hasTouchStart)
				{
                    this.TouchStart = touchStart;
					EventManager.Global.Fire (EventType.Touch.TouchStart, touchStart);
					this.TouchMoveDelta = Vector2.zero;
				}
			}

			if (this.hasTouchStart)
			{
				var tap = this._gestureHandler.GetTap ();
				if (tap != null && this.IsUIUnblocked(this._gestureHandler.GetTouchPosition()))
				{
					EventManager.Global.Fire (EventType.Touch.TouchTap, tap);
				}
			}

			var touchMove = this._gestureHandler.GetTouchMove ();
			if (touchMove != null)
			{
				EventManager.Global.Fire (EventType.Touch.TouchMove, touchMove);
				// Accumulates swipe deltas since the last accepted start, which resets the total
				// to zero.
				this.TouchMoveDelta += touchMove.SwipeDelta;
			}
			
			var zoom = this._gestureHandler.GetZoom();
			if (zoom != null)
			{
				EventManager.Global.Fire (EventType.Touch.TouchZoom, zoom);
			}

            var touchEnd = this._gestureHandler.GetTouchEnd();
            // An end also passes when no start was accepted but the pointer is not over blocking
            // UI, so a touch that began over blocking UI and ends elsewhere still sends an end.
            if (touchEnd != null && (this.hasTouchStart || this.IsUIUnblocked(this._gestureHandler.GetTouchPosition())))
            {
                this.hasTouchStart = false;
                EventManager.Global.Fire(EventType.Touch.TouchEnd, touchEnd);
                this.TouchStart = null;
                // Cleared here so the next touch can report a tap-hold again; holding allows one
                // TapHold per touch.
                this.holding = false;
            }

            if (TouchStart != null && !this.holding)
            {
                var tapHold = this._gestureHandler.GetTapHold();
                if (tapHold != null)
                {
                    this.holding = true;
                    EventManager.Global.Fire(EventType.Touch.TapHold, tapHold);
                }
            }
		}        
        #endregion

        #region Helpers

        private bool IsUIUnblocked(Vector3 position)
        {
            if (this.blockState == BlockState.Unchecked)
            {
                // Only the first call in a frame uses the position; later calls return the cached
                // result.
                this.blockState = UIHelper.UIObjectsAtScreenPosition(position).QAny(u => u.gameObject.CompareTag("UIBlock")) ? BlockState.Blocking : BlockState.Unblocked;
            }

            return this.blockState == BlockState.Unblocked ? true : false;
        }
        #endregion
    }
}
