/*
 * Walks a new player through each tutorial prompt and checks that a defeat closes a prompt and
 * that hazards wait for the rise tutorial. The helpers read the single overlay, tap with short
 * mouse presses, drop a pooled bomb on the raft to force a game over, and hold the raft below the
 * dive depth to call up the rise prompt. Prompts must be answered in the order the game shows
 * them, each awaited within a time limit.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using WelmeVex.Components;
using WelmeVex.Components.Managers;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Host;
using Xunit;

namespace WelmeVex.Tests
{
    // The tutorial, as a new player meets it.
    public class TutorialTests
    {
        static Localization Texts => LocalizationManager.Instance.CurrentLocalization;
        /// <summary>
        /// Single throws if there is no overlay or more than one, so either case fails every check
        /// that uses it.
        /// </summary>
        static TutorialOverlay Overlay => Object.FindObjectsOfType<TutorialOverlay>().Single();
        /// <summary>
        /// A prompt counts as showing only when its text matches and the overlay animator's Started
        /// flag is on.
        /// </summary>
        static bool Showing(string prompt) => Overlay.TutorialText.text == prompt && Overlay.Animator.GetBool("Started");
        static bool NormalTime => Time.timeScale == 1f;

        // Runs until the prompt shows, then checks that it waits, in slow motion, for its input.
        static void Waits(Play play, string prompt, float limit)
        {
            // Half a second more after the prompt appears shows it is still waiting, with the time
            // scale held at the minimum rate to three decimals.
            play.RunUntil(() => Showing(prompt), limit).Run(0.5f);
            Assert.True(Showing(prompt));
            Assert.Equal(TimeManager.Instance.MinRate, Time.timeScale, 3);
        }

        static void Tap(Play play)
        {
            // Press for 0.05 seconds, then release for 0.08, so the game sees the press and the
            // release in turn.
            Input.SetMouseButton(0, true);
            play.Run(0.05f);
            Input.SetMouseButton(0, false);
            play.Run(0.08f);
        }

        static void Bomb(Play play)
        {
            // The bomb goes on the raft's world position, and the run must be over within one
            // simulated second.
            Play.Place(Prefabs.Bomb, play.Game.Scene.Raft.transform.position);
            play.RunUntil(() => WorldManager.Instance.GameState == GameState.GameOver, 1f);
        }

        // The stage the rise prompt waits for: the raft deep under water.
        static void Deep(Play play)
        {
            var raft = play.Game.Scene.Raft;
            // With Disable set, the raft is held one unit below the overlay's dive depth.
            raft.Disable = true;
            raft.transform.localPosition = raft.transform.localPosition.Y(Overlay.DiveDepth - 1f);
        }

        [Fact]
        public void NewPlayerMeetsEachPromptInSlowMotionUntilAnsweredAndTheFlagsAreSaved()
        {
            // No saved progress, so every tutorial flag starts unset.
            var play = new Play().RunUntilAlive();
            Input.mousePosition = new Vector3(960f, 540f, 0f);

            Waits(play, Texts.TapTutorial, 15f);
            Tap(play);
            play.RunUntil(() => NormalTime && !Showing(Texts.TapTutorial), 3f);

            Waits(play, Texts.SlideDownTutorial, 10f);
            // No input is given here; the slide-down prompt must clear within 3 seconds.
            play.RunUntil(() => NormalTime && !Showing(Texts.SlideDownTutorial), 3f);

            // The launch wave: tilt up into its front as the first prompt taught, then hold.
            var raft = play.Game.Scene.Raft;
            // Remembers the launch wave already answered, so each new launch wave 8 units ahead
            // gets one pair of taps rather than a pair every frame.
            WaveData tilted = null;
            play.RunUntil(() =>
            {
                var wave = WaveManager.Instance.GetWavesAtAbsolutePosition(raft.transform.localPosition + 8f * Vector3.right).FirstOrDefault(w => w.WaveType == WaveType.TutorialLaunch);
                if (wave != null && wave != tilted)
                {
                    tilted = wave;
                    Tap(play);
                    Tap(play);
                }
                return Showing(Texts.JumpTutorial);
            }, 40f);
            Waits(play, Texts.JumpTutorial, 1f);
            // The button stays held through the jump until the raft floats, and is still held when
            // the glide prompt comes.
            Input.SetMouseButton(0, true);
            play.RunUntil(() => NormalTime && raft.IsFloating, 3f);

            Waits(play, Texts.GlideDiveTutorial, 20f);
            // Moving the held pointer down to y 300 answers the glide-dive prompt.
            Input.mousePosition = new Vector3(960f, 300f, 0f);
            play.RunUntil(() => NormalTime && !Showing(Texts.GlideDiveTutorial), 3f);

            Waits(play, Texts.DiveRiseTutorial, 10f);
            // Release, then five taps answer the rise prompt; its flag must be set within 10
            // seconds.
            Input.SetMouseButton(0, false);
            for (int i = 0; i < 5; i++) Tap(play);
            play.RunUntil(() => NormalTime && LocalDataHelper.RiseTutorialComplete, 10f);

            Bomb(play);
            // After the bomb ends the run, the saved file must hold each of the three flags
            // written as "Flag": 1.
            var saved = File.ReadAllText(Path.Combine(play.Data, "PlayerPrefs.json"));
            foreach (var flag in new[] { "WaveTutorialComplete", "DiveTutorialComplete", "RiseTutorialComplete" })
            {
                Assert.Contains($"\"{flag}\": 1", saved);
            }
        }

        [Fact]
        public void DefeatDuringAPromptEndsItInNormalTime()
        {
            // With the wave and dive tutorials done, only the rise tutorial is left, so holding
            // the raft deep brings its prompt within a second.
            var play = new Play("{\"Ints\":{\"WaveTutorialComplete\":1,\"DiveTutorialComplete\":1}}").RunUntilAlive();
            Deep(play);
            Waits(play, Texts.DiveRiseTutorial, 1f);
            Bomb(play);
            // Both right after the game over and one second later, the prompt is closed and time
            // runs at the normal rate.
            Assert.False(Overlay.Animator.GetBool("Started"));
            Assert.True(NormalTime);
            play.Run(1f);
            Assert.False(Overlay.Animator.GetBool("Started"));
            Assert.True(NormalTime);
        }

        [Fact]
        public void HazardsComeOnlyAfterTheRiseTutorial()
        {
            var play = new Play("{\"Ints\":{\"WaveTutorialComplete\":1,\"DiveTutorialComplete\":1}}").Run(1f);
            // StartingDistance is set to the minimum iceberg distance, yet no bomb, iceberg or
            // shark may spawn in the next 17 seconds.
            WorldManager.Instance.StartingDistance = WorldManager.Instance.LevelConfig.MinIcebergDistance;
            play.RunUntilAlive().Run(17f);
            Assert.DoesNotContain(play.Lines, line => new[] { "spawn bomb", "spawn iceberg", "spawn shark" }.Any(line.Contains));
            // the rise tutorial's own waves: a launch wave, then swells
            Assert.Equal(new[] { "Start", "Tsunami", "Swell", "Swell" }, play.WaveTypes().Take(4));

            Deep(play);
            Waits(play, Texts.DiveRiseTutorial, 1f);
            Tap(play);
            // A tap and then lifting the raft to height 1 answer the rise prompt; once its flag is
            // set, an iceberg must spawn within 10 seconds.
            play.Game.Scene.Raft.transform.localPosition = play.Game.Scene.Raft.transform.localPosition.Y(1f);
            play.RunUntil(() => LocalDataHelper.RiseTutorialComplete, 5f);
            play.RunUntil(() => play.Printed("spawn iceberg"), 10f);
        }
    }
}
