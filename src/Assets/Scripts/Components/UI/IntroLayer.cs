/*
 * Plays the intro layer's start animation for each new run. It subscribes to the global event
 * manager for the Played event only, and on that event sets the animator's Started trigger; it
 * ignores any other event.
 */
using UnityEngine;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using System;
using WelmeVex.Helpers;

namespace WelmeVex.Components.UI
{
	/// <summary>
	/// The intro layer at the beginning of a new run.
	/// </summary>
	public class IntroLayer : BaseComponent 
	{
		public Animator Animator;

		private static int[] EventTypes = new int[] 
		{	
			EventNames.Played
		};

		private const string StartedParameter = "Started";

		public override void SubscribeEvents ()
		{
			base.SubscribeEvents ();

			EventManager.Global.Subscribe (this, EventTypes);
		} 

		public override void OnEvent (int eventName, object data)
		{
			if (eventName == EventNames.Played)
			{
				Animator.SetTrigger (StartedParameter);
			}
		}
	}
}
