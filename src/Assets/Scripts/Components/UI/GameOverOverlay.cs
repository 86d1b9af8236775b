/*
 * Shows the end-of-run summary. On the Ended event it copies distance, style points, bird and fish
 * counts and score from the GameLayer singleton, picks a tip from the DefeatReason passed as event
 * data, and triggers the Show animation. If a quest was completed during the run, it also sets the
 * Quest animator flag and refreshes the text of quests that progressed. OnQuestShow then runs
 * DoAnimateQuests, which pops ticks and lights stars, stores progress, and advances the level once
 * every quest is done. OnRetry and OnPlayTutorial restart the world and fire Retried.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using WelmeVex.Components.World;
using WelmeVex.Helpers.Enums;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers;

namespace WelmeVex.Components.UI
{
	/// <summary>
	/// This overlay displays when the game ends.
	/// </summary>
	public class GameOverOverlay : BaseComponent 
	{
		public TutorialOverlay TutorialOverlay;
		public Animator Animator;
		public Text Distance;
		public Text Style;
		public Text Birds, Fish, Score;
		public Text Tip;

		public Text Level;
		public Image[] Stars;
		public Text[] Quests;
		public Image[] Ticks;
		public CanvasGroup QuestCanvas;

		public float FadeDuration, LevelUpDuration;
		public float FadeAlpha, QuestScale, TickSpacing;
		/// <summary>
		/// Rest scales taken in Start from the first tick and the first star; DoAnimateQuests grows
		/// each tick and star to QuestScale times this scale and then back to it.
		/// </summary>
		protected Vector3 TickScale, StarScale;

		private const string ShowParameter = "Show";
		private const string HideParameter = "Hide";
		private const string QuestParameter = "Quest";
		private const string CrossFadeQuestParameter = "CrossFadeQuest";

		private static int[] EventTypes = new int[] 
		{	
			EventNames.Ended
		};

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start ()
		{
			base.Start ();

			// Ticks and Stars must each hold at least one element, or these reads throw.
			TickScale = Ticks [0].transform.localScale;
			StarScale = Stars [0].transform.localScale;

			Level.text = string.Format (LocalizationManager.Instance.CurrentLocalization.LevelFormat, LocalDataHelper.Level);
			// Quests, Ticks, the current level's quest list and QuestProgress all use the same
			// index, so each must have at least Quests.Length entries.
			for (int i = 0; i < Quests.Length; i++)
			{
				QuestManager.Instance.UpdateQuestText (Quests [i], Ticks [i], QuestManager.Instance.CurrentLevelQuests.Quests [i], QuestManager.Instance.QuestProgress [i]);

				Quests [i].color = Quests [i].color.A (QuestManager.Instance.QuestProgress [i].ProgressPercent < 100 ? FadeAlpha : 1);
				Ticks [i].color = Ticks [i].color.A (QuestManager.Instance.QuestProgress [i].ProgressPercent == 100 ? 1 : 0);
			}

			for (int i = 0; i < Stars.Length; i++)
			{
				// One star lights per completed quest, counted from the first. For example,
				// Completed 2 with three stars gives stars 0 and 1 at alpha 1 and star 2 at
				// FadeAlpha.
				Stars [i].color = Stars [i].color.A (i < QuestManager.Instance.Completed ? 1 : FadeAlpha);
			}
		}

		public override void SubscribeEvents ()
		{
			base.SubscribeEvents ();

			EventManager.Global.Subscribe (this, EventTypes);
		} 

		public override void OnEvent (int eventName, object data)
		{
			if (eventName == EventNames.Ended)
			{
				// Only quests that progressed on this run have their text refreshed before the
				// summary shows.
				if (QuestManager.Instance.DidCompleteQuestOnRun)
				{
					Animator.SetBool (QuestParameter, true);
					for (int i = 0; i < QuestManager.Instance.QuestProgress.Length; i++)
					{
						if (QuestManager.Instance.QuestProgress [i].ProgressedOnRun)
						{
							QuestManager.Instance.UpdateQuestText (Quests [i], Ticks [i], QuestManager.Instance.CurrentLevelQuests.Quests [i], QuestManager.Instance.QuestProgress [i]);
						}
					}
				}

				Animator.SetTrigger (ShowParameter);
				// Distance and style reuse the HUD's formatted strings. Birds and fish read as
				// count times per-item points; for example, 4 birds at 25 points shows "4 x 25".
				// The score is truncated to an int.
				Distance.text = GameLayer.Instance.DistanceText.text;
				Style.text = GameLayer.Instance.PointsText.text;
				Birds.text =  GameLayer.Instance.Birds +  " x " + GameLayer.Instance.PointsPerBird;
				Fish.text =  GameLayer.Instance.Fish +  " x " + GameLayer.Instance.PointsPerFish;
				Score.text =  ((int)GameLayer.Instance.Score).ToString ();

				// data must be a boxed DefeatReason, or the cast throws. A whale defeat picks one
				// of two tips with even odds, and any unlisted reason leaves the tip empty.
				switch ((DefeatReason)data)
				{
					case DefeatReason.Whale:
						Tip.text = Random.value > 0.5f ? LocalizationManager.Instance.CurrentLocalization.SpeedTip : LocalizationManager.Instance.CurrentLocalization.DiveTip; 
						break;
					
					case DefeatReason.Bomb:
						Tip.text = LocalizationManager.Instance.CurrentLocalization.BombTip; 
						break;
					
					case DefeatReason.Shark:
						Tip.text = LocalizationManager.Instance.CurrentLocalization.SharkTip; 
						break;

					case DefeatReason.Iceberg:
						Tip.text = LocalizationManager.Instance.CurrentLocalization.IcebergTip; 
						break;
					
					case DefeatReason.Pentapus:
						Tip.text = LocalizationManager.Instance.CurrentLocalization.PentapusTip; 
						break;
					
					case DefeatReason.Stingray:
						Tip.text = LocalizationManager.Instance.CurrentLocalization.StingrayTip; 
						break;
					
					case DefeatReason.Drown:
						Tip.text = LocalizationManager.Instance.CurrentLocalization.DrownTip; 
						break;
					
					default:
						Tip.text = string.Empty; 
						break;
				}
				
			}
		}

		/// <summary>
		/// Resetting the Show trigger clears it if it is still pending, so the summary does not
		/// reappear. Retried then lets GameLayer zero its counters and show the HUD.
		/// </summary>
		public void OnRetry ()
		{
			WorldManager.Instance.Retry ();
			Animator.SetTrigger (HideParameter);
			Animator.ResetTrigger (ShowParameter);
			EventManager.Global.Fire (EventNames.Retried);
		}
		
		/// <summary>
		/// The tutorial is reset before OnRetry, so its state is already cleared when Retried
		/// fires.
		/// </summary>
		public void OnPlayTutorial ()
		{
			TutorialOverlay.ResetTutorial ();
			OnRetry ();
		}

		public void OnGameOverShow ()
		{
			EventManager.Global.Fire (EventNames.Ended_ScreenShow);
		}
		
		public void OnQuestShow ()
		{
			StartCoroutine (DoAnimateQuests ());
		}

		protected IEnumerator DoAnimateQuests ()
		{
			// completed already counts this run's completions, so completed - completedOnRun is
			// the first star earned this run. For example, with 3 completed and 2 completed on
			// this run, stars 1 and 2 animate in turn.
			int completed = QuestManager.Instance.Completed;
			int completedOnRun = QuestManager.Instance.CompletedOnRun;
			
			int questsAnimated = 0;
			float time = 0;

			for (int i = 0; i < QuestManager.Instance.QuestProgress.Length; i++)
			{
				// A quest animates only if it both progressed on this run and is at exactly 100
				// percent.
				if (QuestManager.Instance.QuestProgress [i].ProgressedOnRun && QuestManager.Instance.QuestProgress [i].ProgressPercent == 100)
				{
					Quests [i].color = Quests [i].color.A (1);
					
					Image star = Stars [completed - completedOnRun + questsAnimated];

					time = 0f;
					// In the first pass the tick fades in and eases up from zero scale while the
					// star brightens from FadeAlpha and grows. The second pass eases both back to
					// their rest scale. Both passes use scaled delta time.
					while (time < FadeDuration)
					{
						time += Time.deltaTime;
						
						Ticks [i].color = Color.Lerp (Constants.Colors.ClearWhite, Color.white, time / FadeDuration);
						Ticks [i].transform.localScale = MathfExtensions.EaseOut (Vector3.zero, QuestScale * TickScale, time / FadeDuration);

						star.color = star.color.A (Mathf.Lerp (FadeAlpha, 1, time / FadeDuration));
						star.transform.localScale = MathfExtensions.EaseOut (StarScale, QuestScale * StarScale, time / FadeDuration);
						
						yield return null;
					}

					time = 0f;
					while (time < FadeDuration)
					{
						time += Time.deltaTime;
						
						Ticks [i].transform.localScale = MathfExtensions.EaseIn (QuestScale * TickScale, TickScale, time / FadeDuration);
						star.transform.localScale = MathfExtensions.EaseIn (QuestScale * StarScale, StarScale, time / FadeDuration);

						yield return null;
					}

					questsAnimated++;
				}
			}

			QuestManager.Instance.StoreProgress ();
			
			if (QuestManager.Instance.DidCompleteAll)
			{
				Animator.enabled = false;

				// LocalDataHelper.Level and CurrentLevelQuests are read again only after this
				// call, for the new level's label and quest texts.
				QuestManager.Instance.ProgressLevel ();
				
				time = 0;
				while (time < FadeDuration)
				{
					time += Time.deltaTime;

					Level.color = Level.color.A (Mathf.Lerp (1, 0, time / FadeDuration));
					
					yield return null;
				}
				
				Level.text = LocalizationManager.Instance.CurrentLocalization.LevelUp;
				time = 0;
				while (time < FadeDuration)
				{
					time += Time.deltaTime;
					
					Level.color = Level.color.A (Mathf.Lerp (0, 1, time / FadeDuration));
					
					yield return null;
				}

				yield return Constants.Wait.Two;
				
				Animator.enabled = true;
				Animator.SetTrigger (CrossFadeQuestParameter);

				time = 0;
				// After CrossFadeQuest is triggered, this waits LevelUpDuration and then swaps in
				// the new level's quests, all dimmed, with ticks and stars reset.
				while (time < LevelUpDuration)
				{
					time += Time.deltaTime;
					yield return null;
				}

				Level.text = string.Format (LocalizationManager.Instance.CurrentLocalization.LevelFormat, LocalDataHelper.Level);
				for (int i = 0; i < Quests.Length; i++)
				{
					QuestManager.Instance.UpdateQuestText (Quests [i], Ticks [i], QuestManager.Instance.CurrentLevelQuests.Quests [i], QuestManager.Instance.QuestProgress [i]);

					Quests [i].color = Quests [i].color.A (FadeAlpha);
					Ticks [i].color = Ticks [i].color.A (0);
				}

				for (int i = 0; i < Stars.Length; i++)
				{
					Stars [i].color = Stars [i].color.A (FadeAlpha);
				}

				yield return Constants.Wait.Two;
			}

			yield return Constants.Wait.Two;
			
			// Clearing the Quest flag is the last step, after any level-up and a final wait.
			Animator.SetBool (QuestParameter, false);
		}
	}
}
