using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WelmeVex.Components.Characters;
using WelmeVex.Components.Managers;
using WelmeVex.Components.UI;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Host;
using Xunit;

namespace WelmeVex.Tests
{
    // Quests and levels, saved between runs.
    public class QuestTests
    {
        // A hazard the raft has passed, with the nearest distance and height Collidable measured.
        class Passed : Collidable
        {
            /// <summary>
            /// A positive above means the raft passed over the hazard, and a negative one means it
            /// passed under. Returning this lets the passed hazard be fired inline.
            /// </summary>
            public Passed Set(CollidableType type, float above, float distance)
            {
                CollidableType = type;
                MinDistanceDelta = new Vector3(0f, above, 0f);
                MinDistance = distance;
                return this;
            }
        }

        // The game scene built and started, the raft not yet spawned.
        static Play Started(string prefs = Play.TutorialsDone, string data = null)
        {
            var play = new Play(prefs, data);
            // After the scene exists, 0.1 s more gives its start logic time to run.
            return play.RunUntil(() => play.Game.Scene != null).Run(0.1f);
        }

        /// <summary>
        /// Reads the prefs file that the run wrote into its data directory.
        /// </summary>
        static string Saved(Play play) => File.ReadAllText(Path.Combine(play.Data, "PlayerPrefs.json"));

        // Loads these quests as the current level, progress cleared.
        static QuestProgress[] Load(params Quest[] quests)
        {
            var manager = QuestManager.Instance;
            var asset = ScriptableObject.CreateInstance<QuestAsset>();
            asset.Quests = quests;
            manager.LevelQuests = new List<QuestAsset> { asset };
            // The returned progress entries reflect events fired later, so tests hold them and
            // read them after each action.
            manager.ProgressLevel();
            return manager.QuestProgress;
        }

        /// <summary>
        /// Sends a quest action of the given type and amount through the global event manager.
        /// </summary>
        static void Act(QuestType type, float amount = 0f) => EventManager.Global.Fire(Events.QuestAction, new Quest { Type = type, Amount = amount });

        static void Collect(CollectableType type)
        {
            var collectable = new GameObject("collectable").AddComponent<Collectable>();
            collectable.CollectableType = type;
            EventManager.Global.Fire(Events.Collectable, collectable);
        }

        static void Pass(CollidableType type, float above, float distance) =>
            EventManager.Global.Fire(Events.Collidable, new GameObject("passed").AddComponent<Passed>().Set(type, above, distance));

        [Fact]
        public void CollectedFishCompletesAQuestThatTheGameOverScreenTicksAndSavesForTheNextProgramRun()
        {
            var play = new Play(Play.TutorialsDone).RunUntilAlive();
            var raft = play.Game.Scene.Raft;
            play.RunUntil(() => play.Printed("Quest SailDistance 1/150"), 2f);
            // Three fish placed on the raft complete quest 2, and its banner shows.
            for (int i = 0; i < 3; i++) Play.Place(Prefabs.Fish, raft.transform.position);
            play.RunUntil(() => play.Printed("Quest FishCollected 3/3"), 1f);
            Assert.True(play.Printed("text Game.QuestComplete: COLLECT 3 FISH"));

            // A bomb at the raft ends the run. The game over screen then ticks quest 2 and lights
            // only the first star.
            Play.Place(Prefabs.Bomb, raft.transform.position);
            play.RunUntil(() => play.Printed("animator GameOver: Quest off"), 10f);
            Assert.True(play.Printed("image GameOver.Tick2 lit"));
            Assert.True(play.Printed("image GameOver.Star1 lit"));
            Assert.False(play.Printed("image GameOver.Star2 lit"));
            Assert.Contains("\"QuestProgress2\": 3", Saved(play));

            // A new run that reads the same data directory with no prefs must restore the
            // completed quest and the distance sailed.
            var next = Started(null, play.Data);
            Assert.True(next.Printed("text GameOver.Quest2: COLLECT 3 FISH"));
            Assert.True(next.Printed("text GameOver.Quest1: SAIL 150M (0%)"));
            Assert.Equal(1, QuestManager.Instance.Completed);
            Assert.True(QuestManager.Instance.QuestProgress[0].Best > 0f);
        }

        [Fact]
        public void EachQuestKindAdvancesOnItsOwnEventsAndChainedQuestsRestartOnAnotherAction()
        {
            var play = Started();
            // chains as GameLayer completes them: the best chain's points and links, the run's points
            var progress = Load(Q(QuestType.SpiritScoreChain, 200f, chained: true), Q(QuestType.SpiritChainCount, 3f, chained: true), Q(QuestType.SpiritScoreTotal, 500f, chained: true));
            // The best chain is worth 45 and has 2 links. The second chain adds 40, for an 85
            // total.
            GameLayer.Instance.AddChain("A", 10);
            GameLayer.Instance.AddChain("B", 20);
            GameLayer.Instance.CompleteChain();
            GameLayer.Instance.AddChain("C", 40);
            GameLayer.Instance.CompleteChain();
            Assert.Equal(new[] { 45f, 2f, 85f }, new[] { progress[0].Best, progress[1].Best, progress[2].Best });

            progress = Load(Q(QuestType.FishCollected, 2f), Q(QuestType.BirdsCollected, 1f), Q(QuestType.SailDistance, 100f));
            // One fish makes 1 of 2, one bird completes its 1-bird quest, and the sail quest stays
            // at 0.
            Collect(CollectableType.Fish);
            Collect(CollectableType.Bird);
            Assert.Equal(new[] { 1f, 1f, 0f }, new[] { progress[0].Progress, progress[1].Progress, progress[2].Progress });
            Assert.True(play.Printed("text Game.QuestComplete: COLLECT A BIRD"));

            var cases = new (QuestType quest, CollidableType passed, float above, float distance, bool counts)[]
            {
                (QuestType.OverBomb, CollidableType.Bomb, 2f, 5f, true), (QuestType.OverBomb, CollidableType.Bomb, -2f, 5f, false),
                (QuestType.UnderBomb, CollidableType.Bomb, -2f, 5f, true), (QuestType.UnderBomb, CollidableType.Shark, -2f, 5f, false),
                (QuestType.OverShark, CollidableType.Shark, 2f, 5f, true), (QuestType.UnderShark, CollidableType.Shark, -2f, 5f, true),
                (QuestType.UnderShark, CollidableType.Shark, 2f, 5f, false), (QuestType.UnderPentapus, CollidableType.Pentapus, -2f, 5f, true),
                (QuestType.UnderPentapus, CollidableType.Pentapus, 2f, 5f, false), (QuestType.AvoidStingray, CollidableType.Stingray, -2f, 5f, true),
                (QuestType.AvoidStingray, CollidableType.Stingray, 2f, 5f, false), (QuestType.AvoidStingray, CollidableType.Stingray, -2f, 20f, false),
                (QuestType.AvoidWhale, CollidableType.Bomb, 0f, 5f, false),
            };
            foreach (var c in cases)
            {
                // Each case loads a fresh level with a 1-amount quest first, padded with two
                // quests out of reach.
                progress = Load(Q(c.quest, 1f), Q(QuestType.FishCollected, 9f), Q(QuestType.WavesJumped, 9f));
                Pass(c.passed, c.above, c.distance);
                // The table's rules: over needs a positive height and under a negative one, and
                // the hazard type must match. A stingray counts only from below and within range,
                // so 5 counts and 20 does not. Passing a bomb never advances AvoidWhale.
                Assert.True(c.counts == (progress[0].ProgressPercent == 100f), $"{c.quest} passing a {c.passed} {c.above} above");
            }
            progress = Load(Q(QuestType.AvoidWhale, 1f), Q(QuestType.FishCollected, 9f), Q(QuestType.WavesJumped, 9f));
            // The whale finishing an attack is what completes AvoidWhale.
            play.Game.Scene.Whale.OnAttackEnd();
            Assert.Equal(100f, progress[0].ProgressPercent);

            progress = Load(Q(QuestType.GlideDistance, 30f), Q(QuestType.GlideDistance, 10f, chained: true), Q(QuestType.WavesJumped, 2f));
            // The plain glide quest adds up to 12. The chained one restarts on the wave jump, so
            // it ends at 6 with a best of 6.
            Act(QuestType.GlideDistance, 6f);
            Act(QuestType.WavesJumped);
            Act(QuestType.GlideDistance, 6f);
            Assert.Equal(new[] { 12f, 6f, 1f }, new[] { progress[0].Progress, progress[1].Progress, progress[2].Progress });
            Assert.Equal(6f, progress[1].Best);
            // 6 + 5 = 11 is capped at the target of 10, and the wave that follows does not reset
            // the completed chain.
            Act(QuestType.GlideDistance, 5f);
            Act(QuestType.WavesJumped);
            Assert.Equal(10f, progress[1].Progress);
            Assert.True(play.Printed("Quest GlideDistance 10/10"));

        }

        [Fact]
        public void SingleRunQuestsRestartOnRetryOnlyAfterTheGameOverScreenShowedTheRun()
        {
            var play = Started();
            var progress = Load(Q(QuestType.FishCollected, 4f, singleRun: true), Q(QuestType.BirdsCollected, 4f), Q(QuestType.SailDistance, 100f));
            Collect(CollectableType.Fish);
            Collect(CollectableType.Bird);
            // Defeat alone leaves the single-run progress at 1. Cleanup then shows it on the game
            // over screen as 1 of 4, or 25%.
            EventManager.Global.Fire(GameEvents.Defeat, DefeatReason.Drown);
            Assert.Equal(1f, progress[0].Progress);
            EventManager.Global.Fire(GameEvents.CleanupGame, DefeatReason.Drown);
            Assert.True(play.Printed("text GameOver.Quest1: COLLECT 4 FISH IN ONE RUN (25%)"));

            // Retry clears only the single-run quest, keeping its best of 1, and clears the
            // per-run flag on both quests.
            play.Game.Click("Retry");
            Assert.Equal(new[] { 0f, 1f }, new[] { progress[0].Progress, progress[1].Progress });
            Assert.Equal(1f, progress[0].Best);
            Assert.False(progress[0].ProgressedOnRun || progress[1].ProgressedOnRun);
        }

        [Fact]
        public void QuestTextsUseAOrAnAndPluralsInEnglishAndNumbersInOtherLanguages()
        {
            var play = Started();
            var quests = QuestManager.Instance;
            var english = LocalizationManager.Instance.CurrentLocalization;
            Assert.Equal("COLLECT A BIRD", quests.GetQuestText(Q(QuestType.BirdsCollected, 1f)));
            Assert.Equal("COLLECT 2 BIRDS", quests.GetQuestText(Q(QuestType.BirdsCollected, 2f)));
            Assert.Equal("COLLECT 3 FISH IN ONE RUN", quests.GetQuestText(Q(QuestType.FishCollected, 3f, singleRun: true)));
            Assert.Equal("GLIDE 20M IN ONE GO", quests.GetQuestText(Q(QuestType.GlideDistance, 20f, chained: true)));
            // The same Stingray field serves one and many, so the test sets the plural itself. The
            // article becomes AN when the noun starts with a vowel.
            english.Stingray = "EEL";
            Assert.Equal("DIVE PAST AN EEL", quests.GetQuestText(Q(QuestType.AvoidStingray, 1f)));
            english.Stingray = "EELS";
            Assert.Equal("DIVE PAST 2 EELS", quests.GetQuestText(Q(QuestType.AvoidStingray, 2f)));

            var text = play.Game.Scene.GameOver.Quests[0];
            var progress = Load(Q(QuestType.FishCollected, 3f), Q(QuestType.BirdsCollected, 1f), Q(QuestType.SailDistance, 100f));
            Collect(CollectableType.Fish);
            // One fish of 3 is written as 33%.
            quests.UpdateQuestText(text, play.Game.Scene.GameOver.Ticks[0], quests.CurrentLevelQuests.Quests[0], progress[0]);
            Assert.Equal("COLLECT 3 FISH (33%)", text.text);

            LocalizationManager.Instance.Next();
            var other = LocalizationManager.Instance.CurrentLocalization;
            Assert.NotEqual(Languages.English, other.LocalizationId);
            // Other languages format the number into CollectQuest with the singular noun, even for
            // 2.
            Assert.Equal(string.Format(other.CollectQuest, 1, other.Bird), quests.GetQuestText(Q(QuestType.BirdsCollected, 1f)));
            Assert.Equal(string.Format(other.CollectQuest, 2, other.Bird), quests.GetQuestText(Q(QuestType.BirdsCollected, 2f)));
        }

        [Fact]
        public void AllThreeDoneLevelsUpOnTheGameOverScreenOrAtTheNextStartAndClearsProgress()
        {
            // The first two level-1 quests are already at their targets, 150 and 3. The string is
            // left open so each use can close it or add QuestProgress3.
            const string twoDone = "{\"Ints\":{\"WaveTutorialComplete\":1,\"RiseTutorialComplete\":1,\"DiveTutorialComplete\":1},\"Floats\":{\"QuestProgress1\":150,\"QuestProgress2\":3";
            var play = Started(twoDone + "}}");
            Assert.Equal(2, QuestManager.Instance.Completed);
            // A 20 m glide completes the third quest, so all three are done.
            Act(QuestType.GlideDistance, 20f);
            Assert.True(QuestManager.Instance.DidCompleteAll);
            EventManager.Global.Fire(GameEvents.CleanupGame, DefeatReason.Drown);
            // The game over screen shows LEVEL UP!, lights and then fades star 3, lists the
            // level-2 quests at 0%, and saves level 2 with cleared progress.
            play.RunUntil(() => play.Printed("text GameOver.Level: LEVEL 2"), 10f);
            Assert.True(play.Printed("text GameOver.Level: LEVEL UP!"));
            Assert.True(play.Printed("image GameOver.Star3 lit"));
            Assert.True(play.Printed("text GameOver.Quest1: JUMP 3 WAVES (0%)"));
            Assert.True(play.Printed("image GameOver.Star3 faded"));
            Assert.Contains("\"Level\": 2", Saved(play));
            Assert.Contains("\"QuestProgress1\": 0", Saved(play));

            Started(null, play.Data);
            Assert.Equal(2, QuestManager.Instance.CurrentLevelQuests.Level);

            // Prefs that already hold all three at target level up during start, with nothing
            // completed on the new level.
            Started(twoDone + ",\"QuestProgress3\":20}}");
            Assert.Equal(2, QuestManager.Instance.CurrentLevelQuests.Level);
            Assert.Equal(0, QuestManager.Instance.Completed);
        }

        static Quest Q(QuestType type, float amount, bool chained = false, bool singleRun = false) => new Quest { Type = type, Amount = amount, Chained = chained, SingleRun = singleRun };
    }
}
