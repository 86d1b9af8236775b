using UnityEngine;
using System.Collections;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Helpers;

namespace WelmeVex.Components.UI
{
	/// <summary>
	/// Class responsible for tracking the Aspect Ratio of the device and broadcasting to the other components if
	/// the size of the screen changes.
	/// </summary>
	public class OrientationTracker : BaseComponent 
	{
		/// <summary>
		/// Starts at 0, so the first check fires with the current aspect.
		/// </summary>
		private float _lastAspect;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start ()
		{
			base.Start ();

			StartCoroutine (TrackOrientation ());
		}

		/// <summary>
		/// Tracks the device's orientation by the aspect ratio every 10th of a second. This should be fine for most
		/// developer's using discretion.
		/// </summary>
		private IEnumerator TrackOrientation ()
		{
			// Runs for the component's lifetime and polls every tenth of a second; Unity stops it
			// if the object is disabled or destroyed.
			while (true)
			{
				// Both sides are floats, since integer division would turn 1920/1080 into 1
				// instead of about 1.78.
				float aspect = (float)Screen.width / (float)Screen.height;
				if (_lastAspect != aspect)
				{
					_lastAspect = aspect;

					EventManager.Global.Fire (EventNames.OrientationChanged, _lastAspect);
				}

				yield return Constants.Wait.Tenth;
			}
		}
	}
}
