using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;

namespace Scripts.Fenvelia.Components.UI
{
	/// <summary>
	/// The overlay that only displays while loading the level asynchronously.
	/// </summary>
	public class LoaderOverlay : MonoBehaviour 
	{
		/// <summary>
		/// The localiation pack to load the player's currently specified language.
		/// </summary>
		public LocalizationPack Localizations;
		protected AsyncOperation LoadAsync;
		protected bool LoadStarted, LoadComplete;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		public void Awake ()
		{
			Application.targetFrameRate = 60;
		}

		public void Start ()
		{
			// The result is ignored, and loading does not wait for authentication.
			Social.localUser.Authenticate (authenticated => { });
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		protected void Update ()
		{
			// Wait until the application is no longer loading resources before starting the main Load coroutine.
			if (!LoadStarted && !Application.isShowingSplashScreen)
			{
				// Set before starting the coroutine so Load runs once, not every frame.
				LoadStarted = true;
				StartCoroutine (Load ());
			}

			// Poll for load completion to allow for loading screens.
			if (LoadAsync != null)
			{
				// Unity holds progress at 0.9 while allowSceneActivation is false. The 0.9 check
				// below must still be reachable after dividing by MaxProgress.
				float progress = Mathf.Min (1, LoadAsync.progress / Constants.UI.MaxProgress);
				
				if (progress >= 0.9f && !LoadComplete)
				{
					LoadComplete = true;
					LoadAsync.allowSceneActivation = true;
				}
			}
		}

		/// <summary>
		/// Load this instance.
		/// </summary>
		protected IEnumerator Load ()
		{
			LoadAsync = SceneManager.LoadSceneAsync (1);
			// Held back so the switch to scene 1 happens only when Update allows it.
			LoadAsync.allowSceneActivation = false;
			yield return LoadAsync;
		}
	}
}
