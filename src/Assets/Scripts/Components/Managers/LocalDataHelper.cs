/*
 * Exposes saved player settings and progress as static properties. Each one reads and writes
 * CachedPlayerPrefs under its own fixed key and passes a fallback for when nothing is stored.
 */
using System;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.Managers
{
	public static class LocalDataHelper
	{
		public static int FurthestDistance
		{
			get
			{
				return CachedPlayerPrefs.GetInt ("FurthestDistance", 0);
			}
			set
			{
				CachedPlayerPrefs.SetInt ("FurthestDistance", value);
			}
		}

		public static int TopScore
		{
			get
			{
				return CachedPlayerPrefs.GetInt ("TopScore", 0);
			}
			set
			{
				CachedPlayerPrefs.SetInt ("TopScore", value);
			}
		}

		/// <summary>
		/// Stored as DateTime ticks in a long; the fallback of 0 ticks is DateTime.MinValue.
		/// </summary>
		public static DateTime LastAd
		{
			get
			{
				return new DateTime (CachedPlayerPrefs.GetLong ("LastAd", 0));
			}
			set
			{
				CachedPlayerPrefs.SetLong ("LastAd", value.Ticks);
			}
		}

		/// <summary>
		/// Sound and Music fall back to on.
		/// </summary>
		public static bool Sound
		{
			get
			{
				return CachedPlayerPrefs.GetBool ("Sound", true);
			}
			set
			{
				CachedPlayerPrefs.SetBool ("Sound", value);
			}
		}

		public static bool Music
		{
			get
			{
				return CachedPlayerPrefs.GetBool ("Music", true);
			}
			set
			{
				CachedPlayerPrefs.SetBool ("Music", value);
			}
		}

		public static int PlayCount
		{
			get
			{
				return CachedPlayerPrefs.GetInt ("PlayCount", 0);
			}
			set
			{
				CachedPlayerPrefs.SetInt ("PlayCount", value);
			}
		}

		/// <summary>
		/// True unless the stored value equals Constants.Social.RateVersion. Setting false stores
		/// that version and setting true stores 0, so a declined offer becomes offerable again once
		/// RateVersion changes.
		/// </summary>
		public static bool OfferReview
		{
			get
			{
				return CachedPlayerPrefs.GetInt ("OfferReview", 0) != Constants.Social.RateVersion;
			}
			set
			{
				CachedPlayerPrefs.SetInt ("OfferReview", value? 0 : Constants.Social.RateVersion);
			}
		}

		/// <summary>
		/// Stored as the enum's int value; the fallback is Localization.DefaultLanguage, cast the
		/// same way.
		/// </summary>
		public static Languages Localization
		{
			get
			{
				return (Languages)(CachedPlayerPrefs.GetInt ("Localization", (int)WelmeVex.Data.Assets.Localization.DefaultLanguage));
			}
			set
			{
				CachedPlayerPrefs.SetInt ("Localization", (int)value);
			}
		}

		/// <summary>
		/// Tutorial flags fall back to false, so on a fresh save they read as not complete.
		/// </summary>
		public static bool WaveTutorialComplete
		{
			get
			{
				return CachedPlayerPrefs.GetBool ("WaveTutorialComplete", false);
			}
			set
			{
				CachedPlayerPrefs.SetBool ("WaveTutorialComplete", value);
			}
		}

        public static bool RiseTutorialComplete
        {
            get
            {
                return CachedPlayerPrefs.GetBool("RiseTutorialComplete", false);
            }
            set
            {
                CachedPlayerPrefs.SetBool("RiseTutorialComplete", value);
            }
        }

        public static bool DiveTutorialComplete
		{
			get
			{
				return CachedPlayerPrefs.GetBool ("DiveTutorialComplete", false);
			}
			set
			{
				CachedPlayerPrefs.SetBool ("DiveTutorialComplete", value);
			}
		}

		/// <summary>
		/// Level falls back to 1, not 0.
		/// </summary>
		public static int Level
		{
			get
			{
				return CachedPlayerPrefs.GetInt ("Level", 1);
			}
			set
			{
				CachedPlayerPrefs.SetInt ("Level", value);
			}
		}

		/// <summary>
		/// Three float slots, one per quest, each falling back to 0.
		/// </summary>
		public static float QuestProgress1
		{
			get
			{
				return CachedPlayerPrefs.GetFloat("QuestProgress1", 0);
			}
			set
			{
				CachedPlayerPrefs.SetFloat("QuestProgress1", value);
			}
        }

		public static float QuestProgress2
		{
			get
			{
				return CachedPlayerPrefs.GetFloat("QuestProgress2", 0);
			}
			set
			{
				CachedPlayerPrefs.SetFloat("QuestProgress2", value);
			}
        }

		public static float QuestProgress3
		{
			get
			{
				return CachedPlayerPrefs.GetFloat("QuestProgress3", 0);
			}
			set
			{
				CachedPlayerPrefs.SetFloat("QuestProgress3", value);
			}
        }
    }
}
