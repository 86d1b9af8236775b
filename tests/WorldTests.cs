/*
 * Runs whole games through Play to check the loader, the start of a run, distance, wave spawning
 * and flattening, scenery recycling and the camera. Each test reads WorldManager, WaveManager and
 * the Play's scene after set simulated times, or waits with RunUntil, so the timings in the
 * assertions are part of what is tested.
 */
using System.Linq;
using UnityEngine;
using WelmeVex.Components.World;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Host;
using Xunit;

namespace WelmeVex.Tests
{
    // Loader, run start, sailing, waves, scenery, cameras.
    public class WorldTests
    {
        [Fact]
        public void LoaderBuildsTheGameSceneOnceTheLoadReachesNinetyPercent()
        {
            // At half a second there is no scene yet; by one second the load has reached 90 % and
            // the scene is built.
            var play = new Play().Run(0.5f);
            Assert.Null(play.Game.Scene);

            play.Run(0.5f);
            Assert.NotNull(play.Game.Scene);
            Assert.True(play.Printed("loading scene 1: 90 %"));
            Assert.True(play.Printed("building scene 1"));
        }

        [Fact]
        public void RunStartsWhenTheStartWaveReachesTheRaft()
        {
            // Nine seconds cover the intro and the start wave's spawn, but until that wave arrives
            // the world is still spawning and the raft is dead.
            var play = new Play(Play.TutorialsDone).Run(9f);
            Assert.True(play.Printed("animator Intro: Started"));
            Assert.True(play.Printed("wave Start"));
            Assert.Equal(GameState.Spawning, WorldManager.Instance.GameState);
            Assert.Equal(CharacterState.Dead, play.Game.Scene.Raft.CharacterState);

            play.RunUntilAlive();
            // The run begins once the start wave's peak is at x 5 or less, with the raft at x 0 to
            // one decimal and the whale reset.
            Assert.True(WaveManager.Instance.GetStartWave().WavePeakPosition.x <= 5f);
            Assert.Equal(GameState.Playing, WorldManager.Instance.GameState);
            Assert.Equal(CharacterState.Alive, play.Game.Scene.Raft.CharacterState);
            Assert.Equal(0f, play.Game.Scene.Raft.transform.localPosition.x, 1);
            Assert.True(play.Printed("animator WhaleBody: Reset"));
        }

        [Fact]
        public void SailingRaisesTheDistanceText()
        {
            var play = new Play(Play.TutorialsDone).RunUntilAlive().Run(1f);
            int first = WorldManager.Instance.DistanceInMeters;
            play.Run(3f);

            Assert.True(WorldManager.Instance.DistanceInMeters > first);
            // The distance text is the whole-metre value with an m suffix, so 42 shows as 42m.
            Assert.Equal(WorldManager.Instance.DistanceInMeters + "m", play.Game.Scene.DistanceText.text);
        }

        [Fact]
        public void WavesComeFromTheConfigsFlowAndFlattenAfterAGameOver()
        {
            var play = new Play(Play.TutorialsDone).RunUntilAlive().Run(12f);
            var types = play.WaveTypes().Distinct().ToList();
            Assert.Contains("Start", types);
            // In 12 seconds of sailing at least three distinct wave types, Start among them, must
            // spawn, and the ocean's flow offset must have moved.
            Assert.True(types.Count >= 3);
            Assert.NotEqual(0f, WaveManager.Instance.Ocean.FlowOffset.x);

            var raft = play.Game.Scene.Raft;
            Play.Place(Prefabs.Bomb, raft.transform.localPosition);
            play.Run(0.5f);
            Assert.Equal(GameState.GameOver, WorldManager.Instance.GameState);

            // The summed height of all waves must drop by more than 5 in the second after the game
            // over.
            float height = WaveManager.Instance.GetWaves().Sum(w => w.WaveDimension.y);
            play.Run(1f);
            Assert.True(WaveManager.Instance.GetWaves().Sum(w => w.WaveDimension.y) < height - 5f);
        }

        [Fact]
        public void SceneryScrollsWithTheWorldAndGoesBackToThePool()
        {
            var play = new Play(Play.TutorialsDone).Run(2f);
            var mountains = Object.FindObjectsOfType<Mountain>();
            // The leftmost mountain is kept by reference; a second later it has scrolled more than
            // 5 units left.
            var leftmost = mountains.OrderBy(m => m.transform.position.x).First();
            float x = leftmost.transform.position.x;
            Assert.Contains(mountains, m => m.UniqueKey == Prefabs.BackMountain);
            Assert.Contains(mountains, m => m.UniqueKey == Prefabs.Mountain);

            play.Run(1f);
            Assert.True(leftmost.transform.position.x < x - 5f);

            // it passes the tracking range, goes back to the pool and is spawned again far ahead
            play.RunUntil(() => !leftmost.gameObject.activeSelf, 10f).RunUntil(() => leftmost.gameObject.activeSelf, 10f);
            // After going back to the pool and being spawned again, the same object reappears
            // beyond x 200.
            Assert.True(leftmost.transform.position.x > 200f);
        }

        [Fact]
        public void CamerasFollowTheRaftAndTheScreenAspect()
        {
            var play = new Play(Play.TutorialsDone).RunUntilAlive().Run(1f);
            var camera = play.Game.Scene.Camera;
            var raft = play.Game.Scene.Raft;
            float cameraLow = camera.transform.position.y;
            // At 16:9 the field of view is 60 scaled by 9/16, which is 33.75; the portrait
            // 1080x1920 screen set below brings it back to 60.
            Assert.Equal(60f * 9f / 16f, camera.fieldOfView, 1);

            // a raft held far above the water draws the camera up, at up to its chase speed (80 a second)
            raft.Disable = true;
            raft.transform.localPosition = raft.transform.localPosition.Y(400f);
            // The camera rises over 15 in 1.5 seconds and over 50 more in the next second, so it
            // follows the raft over time rather than jumping to it.
            play.Run(1.5f);
            float rising = camera.transform.position.y;
            Assert.True(rising > cameraLow + 15f);
            play.Run(1f);
            Assert.True(camera.transform.position.y > rising + 50f);

            Screen.SetResolution(1080, 1920, false);
            play.Run(0.2f);
            Assert.Equal(60f, camera.fieldOfView, 1);
        }
    }
}
