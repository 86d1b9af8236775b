/*
 * Windows-only keyboard aid for the player or editor. P toggles pause through timeScale, and [
 * runs a single frame while paused. O captures a PNG at each configured resolution, firing
 * AspectChanged after every resize before the capture is taken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeVex.Helpers;
using UnityEngine;
using Application = UnityEngine.Application;
using Time = UnityEngine.Time;

namespace WelmeVex.Components.Managers
{
	public class ScreenshotManager : BaseComponent
	{
		public List<Vector2> Resolutions;
		
		private void Update()
		{
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				if (Input.GetKeyUp(KeyCode.P))
					Time.timeScale = Time.timeScale == 1f ? 0f : 1f;
				
				if (Input.GetKeyUp(KeyCode.LeftBracket))
					StartCoroutine(StepFrame());
					
				if (Input.GetKeyUp(KeyCode.O))
					StartCoroutine(CaptureScreenshots());
			}
		}
		
		private IEnumerator CaptureScreenshots()
		{
			var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
			
			foreach (var resolution in Resolutions)
			{
				Screen.SetResolution((int)resolution.x, (int)resolution.y, false);
				// Waits a frame so the resize takes effect before the aspect is reported and the
				// capture is taken.
				yield return null;
				UpdateAspect();
				
				Application.CaptureScreenshot(string.Format("{0}_{1}x{2}.png", timestamp, (int)resolution.x, (int)resolution.y));
				
				// Waits half a second of real time before the next resize. Real time keeps running
				// even when timeScale is 0.
				var time = Time.realtimeSinceStartup;
				while (Time.realtimeSinceStartup - time < 0.5f)
					yield return null;
			}
		}
		
		private void UpdateAspect()
		{
			EventManager.Global.Fire(Events.AspectChanged, (float)Screen.width / Screen.height);
		}
		
		private IEnumerator StepFrame()
		{
			// Runs one frame at normal speed, then sets the scale to 0, whatever it was before.
			Time.timeScale = 1f;
			
			yield return null;
			
			Time.timeScale = 0f;
		}
	}
}
