/*
 * Exposes the most recently awakened GameManager through the static Instance, set after the base
 * Awake runs; the class adds no other behaviour.
 */
using WelmeVex.Helpers.Enums;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Helpers;
using UnityEngine;
using WelmeVex.Components.Characters;

namespace WelmeVex.Components.Managers
{
	public class GameManager : BaseComponent
	{
        public static GameManager Instance { get; private set; }

		protected override void Awake ()
		{
            base.Awake();
            Instance = this;
        }
    }
}
