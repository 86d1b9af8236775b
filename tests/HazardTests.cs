/*
 * Brings runs to calm water with the raft disabled at height 1, places pooled fish and hazards on
 * or near it, and checks the character and game states, printed log lines, overlay texts and saved
 * preferences. Crash places a tracked hazard at the raft and runs until the raft is no longer
 * Alive. Tests keep going on the same Play through Retry or PlayTutorial. Prefs adds a Level to
 * the tutorial-done preferences, so a test can start at levels 2, 3 or 4.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using WelmeVex.Components.Characters;
using WelmeVex.Components.Managers;
using WelmeVex.Components.Pooling;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Host;
using Xunit;

namespace WelmeVex.Tests
{
    // Collectables, hazards, whale, drowning, close calls, game over, retry.
    public class HazardTests
    {
        /// <summary>
        /// Tips and labels are compared with the current localization's strings, not with literals.
        /// </summary>
        static Localization Texts => LocalizationManager.Instance.CurrentLocalization;

        // A pooled object put on the raft's path, tracked by the world as its spawner would.
        static KeyedPoolable Place(string key, Vector3 position, bool track = false)
        {
            var poolable = Play.Place(key, position);
            // Only Crash and the iceberg check pass track: true; fish and close-call bombs stay
            // untracked.
            if (track) WorldManager.Instance.TrackObject(poolable);
            return poolable;
        }

        // A run on calm water with the raft held still, so the test decides where it is.
        static Play Calm(string prefs = Play.TutorialsDone)
        {
            var play = new Play(prefs).RunUntilAlive();
            var raft = play.Game.Scene.Raft;
            // Waits until the raft is low (y < 2) and nearly still (speed under 1) before
            // disabling it, so it is not frozen mid-motion.
            play.RunUntil(() => raft.transform.localPosition.y < 2f && Mathf.Abs(raft.Velocity) < 1f);
            raft.Disable = true;
            // Height 1 is the start each test adjusts from, e.g. to 40 to dodge the whale or to
            // DrownDepth - 1 to drown.
            raft.transform.localPosition = raft.transform.localPosition.Y(1f);
            return play;
        }

        static Play Crash(Play play, string hazard)
        {
            Place(hazard, play.Game.Scene.Raft.transform.position, track: true);
            // Any state but Alive ends the wait, whether Crashed or Dead.
            return play.RunUntil(() => play.Game.Scene.Raft.CharacterState != CharacterState.Alive, 1f);
        }

        /// <summary>
        /// Order matters: the each-hazard test takes entries 1 to 3, skipping the bomb, and the
        /// spawn check looks for all four.
        /// </summary>
        static readonly string[] Hazards = { Prefabs.Bomb, Prefabs.Iceberg, Prefabs.Pentapus, Prefabs.Stingray };

        /// <summary>
        /// Single throws unless exactly one overlay exists, so repeated retries must not leave a
        /// second one.
        /// </summary>
        static GameOverOverlay Overlay => Object.FindObjectsOfType<GameOverOverlay>().Single();

        /// <summary>
        /// Appends the level after the dive flag, e.g. Prefs(2) turns "DiveTutorialComplete":1 into
        /// "DiveTutorialComplete":1,"Level":2; without that exact text Replace changes nothing.
        /// </summary>
        static string Prefs(int level) => Play.TutorialsDone.Replace("\"DiveTutorialComplete\":1", "\"DiveTutorialComplete\":1,\"Level\":" + level);

        [Fact]
        public void FishOnTheRaftIsCountedSpeedsUpShowsItsRewardAndAdvancesTheQuest()
        {
            var play = Calm();
            float speed = WorldManager.Instance.CharacterVelocity;
            Place(Prefabs.Fish, play.Game.Scene.Raft.transform.position);
            play.Run(0.1f);

            Assert.Equal(1, GameLayer.Instance.Fish);
            // A fish adds 4 to the world speed, compared to one decimal place.
            Assert.Equal(speed + 4f, WorldManager.Instance.CharacterVelocity, 1);
            Assert.True(play.Printed("text rewardtext(Clone): +FISH"));
            Assert.True(play.Printed("Quest FishCollected 1/3"));
        }

        [Fact]
        public void HazardsComeOnlyPastTheirDistances()
        {
            var play = new Play(Play.TutorialsDone).RunUntilAlive().Run(3f);
            Assert.DoesNotContain(play.Lines, line => Hazards.Any(hazard => line.Contains("spawn " + hazard)));

            play = new Play(Play.TutorialsDone).Run(1f);
            // Starting 1 past MinMantarayDistance, set before the raft is alive, makes a stingray
            // spawn within 0.2.
            WorldManager.Instance.StartingDistance = WorldManager.Instance.LevelConfig.MinMantarayDistance + 1f;
            play.RunUntilAlive().Run(0.2f);
            Assert.True(play.Printed("spawn stingray"));
        }

        [Fact]
        public void HazardHitCrashesWithItsReasonSlowsTheWorldAndCleansUp()
        {
            var play = Crash(Calm(), Prefabs.Bomb);
            var bomb = Object.FindObjectsOfType<Bomb>().Single();
            Assert.Equal(CharacterState.Crashed, play.Game.Scene.Raft.CharacterState);
            Assert.Equal(GameState.GameOver, WorldManager.Instance.GameState);
            Assert.True(play.Printed("animator bomb(Clone): Attacked"));

            play.Run(2f);
            // Two seconds after the crash the world has slowed to Config.MinVelocity and the bomb
            // is back in its pool.
            Assert.Equal(WorldManager.Instance.Config.MinVelocity, WorldManager.Instance.CharacterVelocity, 1);
            Assert.True(bomb.Pooled);
            Assert.Equal(Texts.BombTip, Overlay.Tip.text);
        }

        [Fact]
        public void EachHazardCrashesWithItsOwnReason()
        {
            var play = Calm();
            // Tip i pairs with Hazards[i + 1] (iceberg, pentapus, stingray); the fourth, the
            // shark, belongs to the scene, so it is moved onto the raft instead.
            var tips = new[] { Texts.IcebergTip, Texts.PentapusTip, Texts.StingrayTip, Texts.SharkTip };
            for (int i = 0; i < tips.Length; i++)
            {
                if (i < 3) Crash(play, Hazards[i + 1]);
                else
                {
                    play.Game.Scene.Shark.transform.localPosition = play.Game.Scene.Raft.transform.position;
                    play.RunUntil(() => play.Game.Scene.Raft.CharacterState == CharacterState.Crashed, 1f);
                }
                play.Run(2f);
                Assert.Equal(tips[i], Overlay.Tip.text);
                // Each pass retries and puts the raft back at height 1, as Calm did, before the
                // next hazard.
                play.Game.Click("Retry");
                play.RunUntilAlive().Run(0.5f);
                play.Game.Scene.Raft.transform.localPosition = play.Game.Scene.Raft.transform.localPosition.Y(1f);
            }
        }

        [Fact]
        public void WhaleDestroysASlowVulnerableRaft()
        {
            var play = Calm();
            // At speed 20 the raft is slow and, held at height 1, vulnerable, which draws the
            // whale.
            WorldManager.Instance.SetVelocity(20f);
            play.RunUntil(() => play.Printed("animator WhaleBody: Attack"), 10f);
            play.RunUntil(() => play.Game.Scene.Raft.CharacterState == CharacterState.Dead, 3f).Run(0.1f);

            Assert.Equal(GameState.GameOver, WorldManager.Instance.GameState);
            // Either tip may follow a whale death.
            Assert.Contains(Overlay.Tip.text, new[] { Texts.SpeedTip, Texts.DiveTip });
        }

        [Fact]
        public void WhaleMissGivesACloseCallAndCountsForTheAvoidQuest()
        {
            var play = Calm(Prefs(3));
            var raft = play.Game.Scene.Raft;
            WorldManager.Instance.SetVelocity(20f);
            play.RunUntil(() => play.Printed("animator WhaleBody: Attack"), 10f);
            // Lifting the raft to 40 once the attack starts makes the whale miss; at level 3 the
            // close call scores 30.
            raft.transform.localPosition = raft.transform.localPosition.Y(40f);
            play.Run(2.5f);

            Assert.Equal(CharacterState.Alive, raft.CharacterState);
            Assert.True(play.Printed("text Game.Chain(Clone): " + Texts.CloseCall + "30"));
            Assert.True(play.Printed("Quest AvoidWhale 1/1"));
        }

        [Fact]
        public void WhaleAttacksOnlyAVulnerableRaftWithNoIcebergOnScreen()
        {
            var play = Calm();
            var raft = play.Game.Scene.Raft;
            WorldManager.Instance.SetVelocity(20f);
            // At height 20 the raft is not vulnerable, so five seconds pass with no attack.
            raft.transform.localPosition = raft.transform.localPosition.Y(20f);
            play.Run(5f);
            Assert.False(play.Printed("animator WhaleBody: Attack"));

            raft.transform.localPosition = raft.transform.localPosition.Y(1f);
            // An iceberg at x 30, far below at y -200, still holds the attack off until its x
            // drops under IcebergMinX.
            var iceberg = Place(Prefabs.Iceberg, new Vector3(30f, -200f, -60f), track: true);
            play.Run(1.5f);
            Assert.False(play.Printed("animator WhaleBody: Attack"));

            play.RunUntil(() => play.Printed("animator WhaleBody: Attack"), 5f);
            Assert.True(iceberg.transform.position.x < WorldManager.Instance.IcebergMinX);
        }

        [Fact]
        public void RaftBelowItsDrownDepthDrownsAndTheGameOverShowsTheDrownTip()
        {
            var play = Calm();
            var raft = play.Game.Scene.Raft;
            // One unit below DrownDepth drowns within 0.1.
            raft.transform.localPosition = raft.transform.localPosition.Y(raft.CharacterConfig.DrownDepth - 1f);
            play.Run(0.1f);
            Assert.Equal(CharacterState.Drowned, raft.CharacterState);
            Assert.Equal(GameState.GameOver, WorldManager.Instance.GameState);

            play.Run(2.5f);
            Assert.Equal(Texts.DrownTip, Overlay.Tip.text);
        }

        [Fact]
        public void HazardPassingNearGivesACloseCallAndCountsAsPassedOver()
        {
            var play = Calm(Prefs(2));
            var raftPosition = play.Game.Scene.Raft.transform.position;
            // Two bombs 30 ahead: one 8.5 below the raft, near enough for a close call, and one 30
            // below, too far; exactly one close-call text may appear.
            Place(Prefabs.Bomb, raftPosition + new Vector3(30f, -8.5f, 0f));
            Place(Prefabs.Bomb, raftPosition + new Vector3(30f, -30f, 0f));
            play.Run(3f);

            Assert.Single(play.Lines, line => line.Contains("text Game.Chain(Clone): " + Texts.CloseCall));
            Assert.True(play.Printed("Quest OverBomb 1/1"));
            Assert.Equal(CharacterState.Alive, play.Game.Scene.Raft.CharacterState);
        }

        [Fact]
        public void GameOverShowsTheRunAndSavesTheBestScores()
        {
            var play = Calm();
            Place(Prefabs.Fish, play.Game.Scene.Raft.transform.position);
            play.Run(1f);
            Crash(play, Prefabs.Bomb).Run(2f);

            var layer = GameLayer.Instance;
            Assert.Equal(layer.DistanceText.text, Overlay.Distance.text);
            Assert.Equal(layer.PointsText.text, Overlay.Style.text);
            Assert.Equal("1 x " + layer.PointsPerFish, Overlay.Fish.text);
            Assert.Equal("0 x " + layer.PointsPerBird, Overlay.Birds.text);
            Assert.Equal(((int)layer.Score).ToString(), Overlay.Score.text);
            // The best scores go to PlayerPrefs.json in the run's data folder, TopScore as the
            // whole part of the score.
            string saved = File.ReadAllText(Path.Combine(play.Data, "PlayerPrefs.json"));
            Assert.Contains($"\"TopScore\": {(int)layer.Score}", saved);
            Assert.Contains($"\"FurthestDistance\": {layer.Distance}", saved);
        }

        [Fact]
        public void RetryStartsANewRunAndPlayTutorialClearsTheTutorialFirst()
        {
            var play = Calm(Prefs(4));
            Place(Prefabs.Fish, play.Game.Scene.Raft.transform.position);
            play.Run(2f);
            // Entry 1 is taken as the sailing quest: Retry resets its Progress to 0 but keeps Best
            // from the earlier run.
            var sail = QuestManager.Instance.QuestProgress[1];
            Assert.True(sail.Progress > 0f);
            Crash(play, Prefabs.Bomb).Run(3f);

            play.Game.Click("Retry");
            Assert.Equal(GameState.Spawning, WorldManager.Instance.GameState);
            Assert.Equal(0, GameLayer.Instance.Fish);
            Assert.Equal(0, GameLayer.Instance.Distance);
            Assert.Equal(0f, sail.Progress);
            Assert.True(sail.Best > 0f);

            play.RunUntilAlive();
            Crash(play, Prefabs.Bomb).Run(3f);
            // PlayTutorial clears all three tutorial flags and goes straight back to spawning.
            play.Game.Click("PlayTutorial");
            Assert.False(LocalDataHelper.WaveTutorialComplete);
            Assert.False(LocalDataHelper.RiseTutorialComplete);
            Assert.False(LocalDataHelper.DiveTutorialComplete);
            Assert.Equal(GameState.Spawning, WorldManager.Instance.GameState);
        }
    }
}
