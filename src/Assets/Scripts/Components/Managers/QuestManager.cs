/*
 * Tracks progress on the current level's quests and saves each quest's best result between
 * sessions. Awake creates three progress slots, loads the level's QuestAsset and stored bests, and
 * moves to the next level at once if every slot is already complete. Progress arrives by two
 * routes. FixedUpdate feeds in sail distance while the character is alive. OnEvent passes
 * collectable, collidable and quest-action events through the CheckQuest overloads. Both routes
 * end in SetQuestProgress, which raises bests and fires QuestCompleted. StoreProgress and
 * ProgressLevel write results to storage, and GetQuestText builds the localized description shown
 * by UpdateQuestText.
 */
using System.Collections.Generic;
using WelmeVex.Components.Characters;
using WelmeVex.Components.UI;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeVex.Components.Managers
{
	public class QuestManager : BaseComponent
	{
		/// <summary>
		/// GetCurrentQuest searches this list by Level. Any level with no match uses
		/// LevelQuests.QLast(), so the list must not be empty.
		/// </summary>
		public List<QuestAsset> LevelQuests;
		
		/// <summary>
		/// Event ids that SubscribeEvents registers. Each one acts only through its case in
		/// OnEvent.
		/// </summary>
		private static int[] EventTypes = new[]
		{
			Events.Collidable,
			Events.QuestAction,
			Events.Collectable,
			Events.GameOver,
		};

		/// <summary>
		/// First letters that make Numerize return "AN". The comparison ignores case.
		/// </summary>
		private string[] Vowels = new[] { "a", "e", "i", "o", "u" };
		private const string Singular = "A";
		private const string SingularVowel = "AN";
		private const string Plural = "S";

		/// <summary>
		/// Appended to unfinished quests in UpdateQuestText. The percentage is cast to int, so 42.7
		/// shows as " (42%)".
		/// </summary>
		private const string PercentFormat = " ({0}%)";
		
		/// <summary>
		/// When set, SetQuestProgress writes each change to the Unity console.
		/// </summary>
		public bool Log;
		/// <summary>
		/// When set, Awake wipes the saved level and quest bests before loading.
		/// </summary>
		public bool ResetLevel;
		
		public static QuestManager Instance { get; private set; }
		
		public QuestProgress[] QuestProgress { get; protected set; }
		/// <summary>
		/// True when any slot set a new best during the current run. The flag is cleared on every
		/// slot at GameOver.
		/// </summary>
		public bool DidCompleteQuestOnRun
		{
			get
			{
				for (var i = 0; i < QuestProgress.Length; i++)
				{
					if (QuestProgress[i].ProgressedOnRun)
						return true;
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Counts quests finished during this run: the slot set a new best this run and now stands
		/// at 100 percent.
		/// </summary>
		public int CompletedOnRun
		{
			get
			{
				var completed = 0;
				for (var i = 0; i < QuestProgress.Length; i++)
				{
					if (QuestProgress[i].ProgressedOnRun && QuestProgress[i].ProgressPercent == 100)
						completed++;
				}
				
				return completed;
			}
		}
		
		/// <summary>
		/// Counts slots at 100 percent regardless of when they were finished.
		/// </summary>
		public int Completed
		{
			get
			{
				var completed = 0;
				for (var i = 0; i < QuestProgress.Length; i++)
				{
					if (QuestProgress[i].ProgressPercent == 100)
						completed++;
				}
				
				return completed;
			}
		}
		
		public bool DidCompleteAll
		{
			get
			{
				// Returns at the first slot under 100, so every slot must be complete for true.
				for (var i = 0; i < QuestProgress.Length; i++)
				{
					if (QuestProgress[i].ProgressPercent < 100)
						return false;
				}
				
				return true;
			}
		}
		
		public QuestAsset CurrentLevelQuests { get; protected set; }

		protected override void Awake()
		{
			base.Awake();
			
			Instance = this;
			
			// Slot i always pairs with Quests[i]. Only three slots exist, matching the three
			// stored progress values.
			QuestProgress = new[]
			{
				new WelmeVex.Data.Assets.QuestProgress(),
				new WelmeVex.Data.Assets.QuestProgress(),
				new WelmeVex.Data.Assets.QuestProgress(),
			};
			
			// Clearing storage before LoadQuests means the load below starts at level 1 with zero
			// bests.
			if (ResetLevel)
			{
				LocalDataHelper.Level = 1;
				LocalDataHelper.QuestProgress1 = 0;
				LocalDataHelper.QuestProgress2 = 0;
				LocalDataHelper.QuestProgress3 = 0;
			}
			
			LoadQuests();
			
			// If the stored bests already complete every quest, ProgressLevel switches straight to
			// the next level's quests.
			if (DidCompleteAll)
				ProgressLevel();
		}

		protected void FixedUpdate()
		{
			// Distance quests are set rather than advanced. GameLayer's Distance is passed as the
			// absolute value, and SetQuestProgress ignores it unless it exceeds the current
			// progress.
			if (WorldManager.Instance.Character.CharacterState == CharacterState.Alive)
			{
				for (var i = 0; i < CurrentLevelQuests.Quests.Length; i++)
				{
					if (CurrentLevelQuests.Quests[i].Type == QuestType.SailDistance)
						SetQuestProgress(CurrentLevelQuests.Quests[i], QuestProgress[i], GameLayer.Instance.Distance);
				}
			}
		}

		protected void ResetSingleRunQuests()
		{
			for (var i = 0; i < CurrentLevelQuests.Quests.Length; i++)
			{
				// Unfinished single-run quests restart from 0 after game over, while finished ones
				// keep their progress. Best is untouched in both cases.
				if (CurrentLevelQuests.Quests[i].SingleRun && QuestProgress[i].ProgressPercent < 100)
					QuestProgress[i].Progress = 0;
				
				// Clearing the run flag on every slot makes DidCompleteQuestOnRun and
				// CompletedOnRun count only the next run.
				QuestProgress[i].ProgressedOnRun = false;
			}
		}
		
		protected void LoadQuests()
		{
			CurrentLevelQuests = GetCurrentQuest();
			
			for (var i = 0; i < CurrentLevelQuests.Quests.Length; i++)
			{
				QuestProgress[i].Type = CurrentLevelQuests.Quests[i].Type;
				QuestProgress[i].Target = CurrentLevelQuests.Quests[i].Amount;
				// Best is read from storage by slot index. Chained and single-run quests start
				// each load from 0, while cumulative quests resume from the stored best.
				QuestProgress[i].Best = LoadQuestProgress(i);
				if (CurrentLevelQuests.Quests[i].Chained || CurrentLevelQuests.Quests[i].SingleRun)
					QuestProgress[i].Progress = 0;
				else
					QuestProgress[i].Progress = QuestProgress[i].Best;
			}
		}
		
		protected float LoadQuestProgress(int index)
		{
			// Indices outside 0–2 have no stored value and read as 0.
			switch (index)
			{
			case 0:
				return LocalDataHelper.QuestProgress1;
			case 1:
				return LocalDataHelper.QuestProgress2;
			case 2:
				return LocalDataHelper.QuestProgress3;
			default:
				return 0;
			}	
		}
		
		protected QuestAsset GetCurrentQuest()
		{
			// Returns the first asset whose Level matches. For example, level 12 with assets
			// ending at 10 falls back to LevelQuests.QLast().
			var level = LocalDataHelper.Level;
			for (var i = 0; i < LevelQuests.Count; i++)
			{
				if (LevelQuests[i].Level == level)
					return LevelQuests[i];
			}
			
			return LevelQuests.QLast();
		}
		
		protected void CheckQuest(Quest quest, WelmeVex.Data.Assets.QuestProgress progress, Collectable collectable)
		{
			switch (quest.Type)
			{
			// Each collect event adds 1, but only to the quest type that matches the collectable's
			// kind.
			case QuestType.BirdsCollected:
				if (collectable.CollectableType == CollectableType.Bird)
					AdvanceQuestProgress(quest, progress, 1);
				break;
			case QuestType.FishCollected:
				if (collectable.CollectableType == CollectableType.Fish)
					AdvanceQuestProgress(quest, progress, 1);
				break;
			}
		}
		
		protected void CheckQuest(Quest quest, WelmeVex.Data.Assets.QuestProgress progress, Collidable collidable)
		{
			switch (quest.Type)
			{
			case QuestType.AvoidStingray:
				// A stingray counts only when its MinDistance magnitude is under 15 and its local
				// y plus MinDistanceDelta.y is at or below 0. For example, MinDistance -10 with y
				// 2 and delta.y -3 gives -1, so it counts.
				if (collidable.CollidableType == CollidableType.Stingray && Mathf.Abs(collidable.MinDistance) < 15)
				{
					if (collidable.transform.localPosition.y + collidable.MinDistanceDelta.y <= 0)
						AdvanceQuestProgress(quest, progress, 1);
				}
				break;
			// The sign of MinDistanceDelta.y decides the side: positive counts for the Over quests
			// and negative for the Under quests. Exactly 0 counts for neither.
			case QuestType.OverShark:
				if (collidable.CollidableType == CollidableType.Shark)
				{
					if (collidable.MinDistanceDelta.y > 0)
						AdvanceQuestProgress(quest, progress, 1);
				}
				break;
			case QuestType.UnderShark:
				if (collidable.CollidableType == CollidableType.Shark)
				{
					if (collidable.MinDistanceDelta.y < 0)
						AdvanceQuestProgress(quest, progress, 1);
				}
				break;
			case QuestType.OverBomb:
				if (collidable.CollidableType == CollidableType.Bomb)
				{
					if (collidable.MinDistanceDelta.y > 0)
						AdvanceQuestProgress(quest, progress, 1);
				}
				break;
			case QuestType.UnderBomb:
				if (collidable.CollidableType == CollidableType.Bomb)
				{
					if (collidable.MinDistanceDelta.y < 0)
						AdvanceQuestProgress(quest, progress, 1);
				}
				break;
			case QuestType.AvoidWhale:
				// Any whale event counts, with no distance or side check.
				if (collidable.CollidableType == CollidableType.Whale)
					AdvanceQuestProgress(quest, progress, 1);
				break;
			case QuestType.UnderPentapus:
				if (collidable.CollidableType == CollidableType.Pentapus)
				{
					if (collidable.MinDistanceDelta.y < 0)
						AdvanceQuestProgress(quest, progress, 1);
				}
				break;
			}
		}

		protected void CheckQuest(Quest quest, WelmeVex.Data.Assets.QuestProgress progress, Quest action)
		{
			// A matching action adds its Amount, but at least 1. An action with Amount 0 or 0.5
			// therefore still adds 1.
			if (quest.Type == action.Type)
			{
				AdvanceQuestProgress(quest, progress, Mathf.Max(1, action.Amount));
			}
			else if (quest.Chained && progress.ProgressPercent < 100f)
			{
				// Any other action type breaks a chain: an unfinished chained quest drops back to
				// 0, while its Best stays.
				progress.Progress = 0;
			}
		}
		
		protected void AdvanceQuestProgress(Quest quest, WelmeVex.Data.Assets.QuestProgress progress, float amount)
		{
			// Adds to Progress, not Best, so counts continue from the value that was loaded or
			// last reset.
			SetQuestProgress(quest, progress, progress.Progress + amount);
		}
		
		protected void SetQuestProgress(Quest quest, WelmeVex.Data.Assets.QuestProgress progress, float amount)
		{
			// Progress only moves upward, only while it is below the target, and is clamped to
			// Amount. For example, target 5, progress 3 and amount 8 give 5.
			if (progress.Progress < quest.Amount && amount > progress.Progress)
			{
				progress.Progress = Mathf.Min(quest.Amount, amount);
				// ProgressedOnRun and QuestCompleted depend on beating Best. Rebuilding a chain
				// back to an earlier level therefore sets neither.
				if (progress.Progress > progress.Best)
				{
					progress.Best = progress.Progress;
					progress.ProgressedOnRun = true;
					if (progress.ProgressPercent == 100)
						EventManager.Global.Fire(Events.QuestCompleted, quest);
				}
				
				if (Log)
					Debug.Log("Quest " + quest.Type + " " + progress.Progress + "/" + quest.Amount);
			}
		}
		
		public override void SubscribeEvents()
		{
			EventManager.Global.Subscribe(this, EventTypes);
		}
		
		public override void OnEvent(int eventName, object data)
		{
			// The switch sits inside the loop, so GameOver calls ResetSingleRunQuests once per
			// quest. Repeated calls leave the same state.
			for (var i = 0; i < CurrentLevelQuests.Quests.Length; i++)
			{
				switch (eventName)
				{
				case Events.Collectable:
					// The data cast must match the event id. A sender passing another type for
					// this id would throw here.
					CheckQuest(CurrentLevelQuests.Quests[i], QuestProgress[i], (Collectable)data);
					break;
				case Events.Collidable:
					CheckQuest(CurrentLevelQuests.Quests[i], QuestProgress[i], (Collidable)data);
					break;
				case Events.QuestAction:
					CheckQuest(CurrentLevelQuests.Quests[i], QuestProgress[i], (Quest)data);
					break;
				case Events.GameOver:
					ResetSingleRunQuests();
					break;
				}
			}
		}
		
		public void ProgressLevel()
		{
			// Advances the level and zeroes all three stored bests before reloading, so the new
			// quests start fresh. Flush then writes the cached prefs.
			LocalDataHelper.Level++;
			LocalDataHelper.QuestProgress1 = 0;
			LocalDataHelper.QuestProgress2 = 0;
			LocalDataHelper.QuestProgress3 = 0;
			LoadQuests();
			
			CachedPlayerPrefs.Flush();
		}
		
		public void StoreProgress()
		{
			// Saves Best, not Progress, for each slot. The slot order must match
			// LoadQuestProgress.
			for (var i = 0; i < QuestProgress.Length; i++)
			{
				switch (i)
				{
				case 0:
					LocalDataHelper.QuestProgress1 = QuestProgress[i].Best;
					break;
				case 1:
					LocalDataHelper.QuestProgress2 = QuestProgress[i].Best;
					break;
				case 2:
					LocalDataHelper.QuestProgress3 = QuestProgress[i].Best;
					break;
				}
			}
			
			CachedPlayerPrefs.Flush();
		}

		public void UpdateQuestText(Text text, Image tick, Quest quest, WelmeVex.Data.Assets.QuestProgress progress)
		{
			var questText = GetQuestText(quest);
			
			if (progress.ProgressPercent < 100)
				text.text = questText + string.Format(PercentFormat, (int)progress.ProgressPercent);
			else
				text.text = questText;
			
			// Places the tick at half the text's preferred width plus one font size. For example,
			// width 300 and size 24 put it at x = 174.
			var width = LayoutUtility.GetPreferredWidth(text.rectTransform);
			tick.rectTransform.anchoredPosition = tick.rectTransform.anchoredPosition.X(width / 2 + text.fontSize);
		}
		
		public string GetQuestText(Quest quest)
		{
			// Cases that return directly skip the SingleRunQuest wrapper. Cases that break go on
			// to it at the end.
			var text = string.Empty;
			switch (quest.Type)
			{
			case QuestType.SailDistance:
				// Distance and spirit texts show the raw number. Article and plural handling
				// applies only to the formats that take a noun.
				return string.Format(LocalizationManager.Instance.CurrentLocalization.SailQuest, (int)quest.Amount);
			case QuestType.GlideDistance:
				if (quest.Chained)
					return string.Format(LocalizationManager.Instance.CurrentLocalization.GlideQuest, (int)quest.Amount);
				else
					return string.Format(LocalizationManager.Instance.CurrentLocalization.GlideTotalQuest, (int)quest.Amount);
			case QuestType.DiveDistance:
				if (quest.Chained)
					return string.Format(LocalizationManager.Instance.CurrentLocalization.DiveQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
				else
					return string.Format(LocalizationManager.Instance.CurrentLocalization.DiveTotalQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
			case QuestType.GlideOver:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.GlideOverQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
				break;
			case QuestType.DiveUnder:
				if (quest.Chained)
					return string.Format(LocalizationManager.Instance.CurrentLocalization.DiveWaveChainQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
				else
					return string.Format(LocalizationManager.Instance.CurrentLocalization.DiveWaveQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
			case QuestType.WavesJumped:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.JumpQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
				break;
			case QuestType.BirdsCollected:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.CollectQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Bird), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Bird));
				break;
			case QuestType.FishCollected:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.CollectQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Fish), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Fish));
				break;
			case QuestType.OverBomb:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.GlideOverQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Bomb), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Bomb));
				break;
			case QuestType.UnderBomb:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.DiveUnderQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Bomb), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Bomb));
				break;
			case QuestType.OverShark:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.GlideOverQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Shark), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Shark));
				break;
			case QuestType.UnderShark:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.DiveUnderQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Shark), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Shark));
				break;
			case QuestType.AvoidStingray:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.DivePastQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Stingray), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Stingray));
				break;
			case QuestType.UnderPentapus:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.DiveUnderQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Pentapus), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Pentapus));
				break;
			case QuestType.AerialWaveCatch:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.AerialWaveQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
				break;
			case QuestType.DiveWaveCatch:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.DiveCatchWaveQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
				break;
			case QuestType.AerialWaveDrop:
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.WaveDropQuest, Numerize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave), Pluralize((int)quest.Amount, LocalizationManager.Instance.CurrentLocalization.Wave));
				break;
			case QuestType.AvoidWhale:
				// A fixed string with no amount. It is still wrapped when the quest is single-run.
				text = LocalizationManager.Instance.CurrentLocalization.AvoidWhaleQuest;
				break;
			case QuestType.SpiritScoreTotal:
				return string.Format(LocalizationManager.Instance.CurrentLocalization.SpiritScoreTotalQuest, (int)quest.Amount);
			case QuestType.SpiritScoreChain:
				return string.Format(LocalizationManager.Instance.CurrentLocalization.SpiritScoreChainQuest, (int)quest.Amount);
			case QuestType.SpiritChainCount:
				return string.Format(LocalizationManager.Instance.CurrentLocalization.SpiritChainCountQuest, (int)quest.Amount);
			}
			
			// Reached only by cases that break, and by any unlisted type with empty text.
			if (quest.SingleRun)
				text = string.Format(LocalizationManager.Instance.CurrentLocalization.SingleRunQuest, text);
			
			return text;
		}
		
		protected string Numerize(int amount, string text)
		{
			// In English, an amount of 1 becomes an article instead of a digit: "AN" before a noun
			// starting with a vowel, otherwise "A". Other languages and amounts use the number.
			if (LocalizationManager.Instance.CurrentLocalization.LocalizationId == Languages.English)
			{
				if (amount == 1)
				{
					for (var i = 0; i < Vowels.Length; i++)
						if (text.StartsWith(Vowels[i], System.StringComparison.OrdinalIgnoreCase))
							return SingularVowel;
					
					return Singular;
				}
			}
				
			return amount.ToString();
		}
		
		protected string Pluralize(int amount, string text)
		{
			// Appends "S" only in English, only for amounts above 1, only for nouns other than the
			// Fish word, and only for nouns not already ending in s. For example, 3 with a noun
			// ending in k gets an S.
			if (amount > 1 && LocalizationManager.Instance.CurrentLocalization.LocalizationId == Languages.English && text != LocalizationManager.Instance.CurrentLocalization.Fish && !text.EndsWith(Plural, System.StringComparison.OrdinalIgnoreCase))
				return text + Plural;
				
			return text;
		}
	}
}
