using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;
using System.Collections;
using WelmeVex.Helpers.Enums;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;

namespace WelmeVex.Components.UI
{
	/// <summary>
	/// Class responsible for the UI in the game.
	/// </summary>
	public class GameLayer : BaseComponent 
	{
		/// <summary>
		/// Gets the instance of the game layer.
		/// </summary>
		/// <value>The instance of the game layer.</value>
		public static GameLayer Instance  { get; private set; }

		/// <summary>
		/// The animator for the game layer.
		/// </summary>
		public Animator Animator;

		/// <summary>
		/// The text that displays the distance traveled this run.
		/// </summary>
		public Text DistanceText;

		/// <summary>
		/// The text that displays the various score metrics.
		/// </summary>
		public Text PointsText;

		/// <summary>
		/// The debug text that displays.
		/// </summary>
		public Text DebugText;

		/// <summary>
		/// The base chain text used for adding and managing chain texts.
		/// </summary>
		public Text BaseChainText;

		/// <summary>
		/// The quest panel.
		/// </summary>
		public CanvasGroup QuestCanvas;

		/// <summary>
		/// The star group in which to control the opacity of the stars.
		/// </summary>
		public RectTransform StarGroup;

		/// <summary>
		/// The stars images for the star group.
		/// </summary>
		public Image[] Stars;

		/// <summary>
		/// The alpha the stars fade down too.
		/// </summary>
		public float FadeStarAlpha;

		/// <summary>
		/// The game's distance of how much to move up when displaying quest.
		/// </summary>
		public float QuestShowY;

		/// <summary>
		/// The quest spacing the distance to move text and tick to the right before stars.
		/// </summary>
		public float QuestSpacing;

		/// <summary>
		/// The duration it takes to fade the quest panel in and out.
		/// </summary>
		public float QuestCrossFadeDuration;

		/// <summary>
		/// The duration that the quest displays for.
		/// </summary>
		public float QuestDuration;
		
		/// <summary>
		/// The quest.
		/// </summary>
		public Text Quest;

		/// <summary>
		/// The tick for whether or not the quest was complete.
		/// </summary>
		public Image Tick;

		/// <summary>
		/// Flag for whether debug text is on or not.
		/// </summary>
		public bool Debug;

		/// <summary>
		/// The score per each meter traveled.
		/// </summary>
		public float ScorePerDistance;

		/// <summary>
		/// The points per each glide 
		/// </summary>
		public float PointsPerGlide, PointsPerDive, PointsPerBird, PointsPerFish, BonusPerChain;
		/// <summary>
		/// Chain texts are reused between chains and only grow. Index 0 is the first chain and also
		/// shows the combined summary.
		/// </summary>
		public List<Text> ChainTexts;
		public Vector2 ChainOffset, AnimateInChainOffset;
		protected Vector2 BaseChainOffset;
		/// <summary>
		/// The entry that UpdateActiveChain overwrites; CompleteChain resets it to 0.
		/// </summary>
		protected int ActiveChainIndex;
		
		/// <summary>
		/// The duration over which to show each chain text, as well as when complete fade each subsequent
		/// chain text out.
		/// </summary>
		public float ChainShowDuration, ChainHideDuration;

		private Coroutine EndChainCoroutine;
		private Coroutine QuestCoroutine;
		private bool IsShowingQuest;
		private WaitForSeconds WaitCrossFade;
		private WaitForSeconds WaitQuest;
		protected List<int> ChainPoints = new List<int>(20);

		private static int[] EventTypes = new int[] 
		{
			EventNames.Died, EventNames.Played, EventNames.Retried,
			EventNames.CloseCall, EventNames.QuestComplete
		};

		private const string ShowParameter = "Show";
		private const string ShowQuestParameter = "ShowQuest";
		private const string CrossFadeQuestParameter = "CrossFadeQuest";

		/// <summary>
		/// Gets the distance in meters.
		/// </summary>
		/// <value>The distance in meters.</value>
		public int Distance { get; private set; }

		/// <summary>
		/// Gets the birds.
		/// </summary>
		/// <value>The birds.</value>
		public int Birds { get; private set; }

		/// <summary>
		/// Gets the fish.
		/// </summary>
		/// <value>The fish.</value>
		public int Fish { get; private set; }

		/// <summary>
		/// Gets the points earned from the various actions.
		/// </summary>
		/// <value>The points earned from the various actions.</value>
		public float SpiritPoints { get; private set; }

		/// <summary>
		/// Gets the score which includes the actions and the distance in meters.
		/// </summary>
		/// <value>The score.</value>
		public float Score 
		{
			// For example, 120 m at 1 per metre, 2 birds at 10 and 3 fish at 5, plus 40 spirit
			// points, gives 120 + 20 + 15 + 40 = 195.
			get { return (Distance * ScorePerDistance + Birds * PointsPerBird + Fish * PointsPerFish + SpiritPoints); }
		}

		/// <summary>
		/// Awake the game layer.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();

			Instance = this;

			// The template stays invisible; only its clones and position are shown.
			BaseChainText.color = BaseChainText.color.A (0);
			// All chain positions are computed from this anchor plus index times ChainOffset.
			BaseChainOffset = BaseChainText.rectTransform.anchoredPosition;
			
			((RectTransform)QuestCanvas.transform).anchoredPosition = ((RectTransform)QuestCanvas.transform).anchoredPosition.Y (0);
			// The quest panel starts at y 0 and fully transparent. QuestComplete reads the y to
			// judge how far the panel has already risen.
			QuestCanvas.alpha = 0;
		}

		public override void SubscribeEvents ()
		{
			base.SubscribeEvents ();

			EventManager.Global.Subscribe (this, EventTypes);
		}

		/// <summary>
		/// Ons the event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="data">Data.</param>
		public override void OnEvent (int eventName, object data)
		{
			switch (eventName)
			{
				case EventNames.Retried:
				case EventNames.Played:

					Show ();
					Birds = Fish = 0;
					SetDistance (0);
					SetSpiritPoints (0);
					
					break;

				case EventNames.Died:

					// Only maxima are stored, and they are flushed before the score is reported.
					LocalDataHelper.FurthestDistance = Mathf.Max(LocalDataHelper.FurthestDistance, Distance);
					LocalDataHelper.TopScore = Mathf.Max(LocalDataHelper.TopScore, (int)Score);
					CachedPlayerPrefs.Flush();
					SocialManager.Instance.ReportScore ();

					Hide ();

					break;

				case EventNames.CloseCall:

					// A close call is a fixed 30-point chain; the label suffix is written to
					// match.
					Instance.AddChain (LocalizationManager.Instance.CurrentLocalization.CloseCall + "30", 30);

					break;
				
				case EventNames.QuestComplete:

					StopQuestComplete ();
					// The previous quest animation is stopped first. IsShowingQuest keeps its
					// value, so a quest arriving mid-display cross-fades instead of re-rising.
					QuestCoroutine = StartCoroutine (QuestComplete ((Quest)data));
					break;
			}
		} 

		/// <summary>
		/// Adds a bird.
		/// </summary>
		public void AddBird ()
		{
			Birds++;
		}

		/// <summary>
		/// Adds a fish.
		/// </summary>
		public void AddFish ()
		{
			Fish++;
		}

		/// <summary>
		/// Adds the spirit points.
		/// </summary>
		/// <param name="points">Points.</param>
		public void AddSpiritPoints (float points)
		{
			SetSpiritPoints (SpiritPoints + points);
		}

		/// <summary>
		/// With no chain pending this starts one. Otherwise it overwrites the points and text at
		/// ActiveChainIndex without adding an entry.
		/// </summary>
		public void UpdateActiveChain (string text, int points)
		{
			if (ChainPoints.Count > 0)
			{
				ChainPoints [ActiveChainIndex] = points;
				ChainTexts [ActiveChainIndex].text = text;
			}
			else
			{
				AddChain (text, points);
			}
		}
		
		public void AddActiveChain (string text, int points)
		{
			AddChain (text, points);

			// The newly added entry becomes the one later updates overwrite.
			ActiveChainIndex = (ChainPoints.Count - 1);
		}
		
		public void AddChain (string text, int points)
		{
			// The first chain of a new group cancels a still-running end animation from the
			// previous group and hides its leftover texts.
			if (ChainPoints.Count == 0)
			{
				StopEndChain ();
			}
			
			// The text is added before the points, so the index passed equals the new entry's
			// position.
			AddChainText (text, ChainPoints.Count);
			ChainPoints.Add (points);
		}
		
		public void CompleteChain ()
		{
			if (ChainPoints.Count == 0)
			{
				return;
			}
			
			ActiveChainIndex = 0;
			StopEndChain ();
			
			float total = 0;
			for (int i = 0; i < ChainPoints.Count; i++)
			{
				total += ChainPoints [i];
			}
			// Each chain beyond the first adds BonusPerChain to the multiplier. For points 30, 50
			// and 20 with bonus 0.5: 100 × (1 + 0.5 × 2) = 200. A single chain gets no bonus.
			total *= (1 + BonusPerChain * (ChainPoints.Count - 1));
			AddSpiritPoints (total);
			
			EventManager.Global.Fire (EventNames.SpiritPointsEarned, new Quest () { Type = QuestType.SpiritScoreChain, Amount = total });
			EventManager.Global.Fire (EventNames.SpiritPointsEarned, new Quest () { Type = QuestType.SpiritScoreTotal, Amount = SpiritPoints });
			EventManager.Global.Fire (EventNames.SpiritPointsEarned, new Quest () { Type = QuestType.SpiritChainCount, Amount = ChainPoints.Count });
			
			// With several chains, the first text is rewritten as the summary, and the others
			// collapse into it.
			Text text = ChainTexts.QFirst ();
			if (ChainPoints.Count > 1)
			{
				text.text = string.Format (LocalizationManager.Instance.CurrentLocalization.ChainFormat, ChainPoints.Count, Mathf.RoundToInt (total));
				EndChainCoroutine = StartCoroutine (AnimateOutChains (ChainPoints.Count));
			}
			else
			{
				EndChainCoroutine = StartCoroutine (AnimateOutChain (text, 0));
			}

			// Cleared after the coroutines start; they receive the count as an argument, not the
			// list.
			ChainPoints.Clear ();
		}
		
		protected void StopEndChain ()
		{
			if (EndChainCoroutine != null)
			{
				StopCoroutine (EndChainCoroutine);
				EndChainCoroutine = null;
			}
			
			// Starts at 1 because the first text is either being faded by its own animation or
			// re-animated from alpha 0 by AddChainText.
			for (int i = 1; i < ChainTexts.Count; i++)
			{
				ChainTexts [i].color = ChainTexts [i].color.A (0);
			}
		}

		/// <summary>
		/// Show this instance.
		/// </summary>
		protected void Show ()
		{
			Animator.SetBool (ShowParameter, true);
		}

		/// <summary>
		/// Hide this instance.
		/// </summary>
		protected void Hide ()
		{
			Animator.SetBool (ShowParameter, false);
		}

		/// <summary>
		/// Sets the distance.
		/// </summary>
		/// <param name="distance">Distance.</param>
		protected void SetDistance (int distance)
		{
			// Text is only rebuilt on change, because this runs every FixedUpdate.
			if (Distance != distance)
			{
				Distance = distance;
				DistanceText.text = Distance.ToString () + "m";
			}
		}

		/// <summary>
		/// Sets the points.
		/// </summary>
		/// <param name="points">Points.</param>
		protected void SetSpiritPoints (float points)
		{
			if (SpiritPoints != points)
			{
				SpiritPoints = points;
				// The display truncates toward zero, so 49.9 shows 49.
				PointsText.text = ((int)SpiritPoints).ToString ();
			}
		}

		protected void AddChainText (string text, int index)
		{
			if (index >= ChainTexts.Count)
			{
				// A new text is cloned from the template. Its starting position is overwritten by
				// AnimateInChain on the first frame.
				Text newtext = Instantiate (BaseChainText, transform);
				((RectTransform)newtext.transform).anchoredPosition += (index * ChainOffset);
				ChainTexts.Add (newtext);
			}
			
			Text chain = ChainTexts [index];
			chain.text = text;
			// This coroutine is not tracked, so StopEndChain does not stop it.
			StartCoroutine (AnimateInChain (chain, index));
		}
		
		protected IEnumerator AnimateInChain (Text chain, int index)
		{
			chain.color = chain.color.A (0);
			
			Vector2 endPosition = BaseChainOffset + (index * ChainOffset);
			Vector2 startPosition = endPosition + AnimateInChainOffset;
			
			float time = 0;
			while (time < ChainShowDuration)
			{
				// Unscaled time keeps chain animations at normal pace during slow motion.
				time += Time.unscaledDeltaTime;

				chain.color = chain.color.A (Mathf.Lerp (0, 1, time / ChainShowDuration));
				chain.rectTransform.anchoredPosition = Vector2.Lerp (startPosition, endPosition, time / ChainShowDuration);

				yield return null;
			}
		}
		
		protected IEnumerator AnimateOutChain (Text chain, int index)
		{
			Vector2 startPosition = BaseChainOffset + (index * ChainOffset);
			Vector2 endPosition = startPosition + AnimateInChainOffset;
			
			float time = 0;
			while (time < ChainHideDuration)
			{
				time += Time.unscaledDeltaTime;
				
				chain.color = chain.color.A (Mathf.Lerp (1, 0, time / ChainHideDuration));
				chain.rectTransform.anchoredPosition = Vector2.Lerp (startPosition, endPosition, time / ChainHideDuration);

				yield return null;
			}
		}
		
		
		protected IEnumerator AnimateOutChains (int chainCount)
		{
			float time = 0;
			while (time < ChainHideDuration)
			{
				time += Time.unscaledDeltaTime;

				for (int i = 1; i < chainCount; i++)
				{
					// Later chains slide back toward slot 0 while fading. Slot 0 keeps showing the
					// summary and fades one real second after they finish.
					ChainTexts [i].rectTransform.anchoredPosition = BaseChainOffset + ChainOffset * Mathf.Lerp (i, 0, time / ChainHideDuration);
					ChainTexts [i].color = ChainTexts [i].color.A (Mathf.Lerp (1, 0, time / ChainHideDuration));
				}
				
				yield return null;
			}

			yield return new WaitForSecondsRealtime (1f);
			
			yield return AnimateOutChain (ChainTexts.QFirst (), 0);
		}

		protected void FixedUpdate ()
		{
			// Distance is frozen once the character is no longer alive, so the Died handler
			// records the final value.
			if (WorldManager.Instance.Character.CharacterState == CharacterState.Alive)
			{
				SetDistance (WorldManager.Instance.DistanceInMeters);
			}

			if (Debug)
			{
				DebugText.text = 
					Mathf.RoundToInt (WorldManager.Instance.Distance) + "m" + Environment.NewLine +
					Mathf.RoundToInt (WorldManager.Instance.Character.Velocity) + "m/s" + Environment.NewLine +
					Mathf.RoundToInt (WorldManager.Instance.CharacterVelocity) + "m/s" + Environment.NewLine;
			}
		}

		protected void StopQuestComplete ()
		{
			if (QuestCoroutine != null)
			{
				StopCoroutine (QuestCoroutine);
				QuestCoroutine = null;
			}
		}

		protected IEnumerator QuestComplete (Quest quest)
		{
			// With nothing showing, the text is set before rising. Otherwise it is swapped after
			// the fade-out below.
			if (!IsShowingQuest)
			{
				UpdateQuest (quest);
			}

			RectTransform questRect = (RectTransform)QuestCanvas.transform;
			float startY = questRect.anchoredPosition.y;
			// Resumes part-way if the panel is already raised. With QuestShowY 100, startY 50 and
			// duration 0.4, time starts at 0.2.
			float time = (startY / QuestShowY) * QuestCrossFadeDuration;

			while (time < QuestCrossFadeDuration)
			{
				time += Time.unscaledDeltaTime;

				questRect.anchoredPosition = questRect.anchoredPosition.Y (Mathf.Lerp (startY, QuestShowY, time / QuestCrossFadeDuration));
				QuestCanvas.alpha = Mathf.Lerp (0, 1, time / QuestCrossFadeDuration);

				yield return null;
			}

			// A quest that arrives while another is visible fades out, swaps text, and fades back
			// in without moving.
			if (IsShowingQuest)
			{
				time = 0;
				while (time < QuestCrossFadeDuration)
				{
					time += Time.unscaledDeltaTime;
					QuestCanvas.alpha = Mathf.Lerp (1, 0, time / QuestCrossFadeDuration);

					yield return null;
				}

				UpdateQuest (quest);

				time = 0;
				while (time < QuestCrossFadeDuration)
				{
					time += Time.unscaledDeltaTime;
					QuestCanvas.alpha = Mathf.Lerp (0, 1, time / QuestCrossFadeDuration);
					
					yield return null;
				}
			}

			
			IsShowingQuest = true;

			time = 0;
			while (time < QuestDuration)
			{
				time += Time.unscaledDeltaTime;

				yield return null;
			}

			time = 0;
			while (time < QuestCrossFadeDuration)
			{
				time += Time.unscaledDeltaTime;
				questRect.anchoredPosition = questRect.anchoredPosition.Y (Mathf.Lerp (QuestShowY, 0, time / QuestCrossFadeDuration));
				QuestCanvas.alpha = Mathf.Lerp (1, 0, time / QuestCrossFadeDuration);
				
				yield return null;
			}

			// Only reached when the full sequence finishes; if it is stopped early, these flags
			// keep their previous values.
			IsShowingQuest = false;
			QuestCoroutine = null;
		}

		protected void UpdateQuest (Quest quest)
		{
			Quest.text = QuestManager.Instance.GetQuestText (quest);
			float width = LayoutUtility.GetPreferredWidth (Quest.rectTransform);
			// Tick and stars sit QuestSpacing beyond either edge of the centred text. With width
			// 200 and spacing 20, they land at +120 and −120.
			Tick.rectTransform.anchoredPosition = Tick.rectTransform.anchoredPosition.X (QuestSpacing + (width/2));
			StarGroup.anchoredPosition = StarGroup.anchoredPosition.X (-QuestSpacing - (width/2));
			
			for (int i = 0; i < Stars.Length; i++)
			{
				// Stars up to the completed count are fully lit; the rest use FadeStarAlpha.
				Stars [i].color = Stars [i].color.A (i < QuestManager.Instance.Completed ? 1 : FadeStarAlpha);
			}
		}

		public void OnQuestHidden ()
		{
			Animator.SetBool (ShowQuestParameter, false);
		}
	}
}
