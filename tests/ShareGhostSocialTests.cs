/*
 * Drives whole games through Play with saved progress and scripted keys and clicks, then checks
 * printed lines, files in the data folder and SocialManager state for pausing, stepping, capture,
 * sharing, ghost races and Android sign-in. Some tests fire the Ended event directly to reach the
 * end of a run. The platform is set after the Play is built but before its first Run.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;
using WelmeVex.Data;
using WelmeVex.Helpers.Enums;
using Xunit;

namespace WelmeVex.Tests
{
    public class ShareGhostSocialTests
    {
        /// <summary>
        /// Finds the first status line stamped with this time and parses its game time with the
        /// invariant culture, so a decimal point reads the same on any locale; if no such line was
        /// printed, the parse throws and the test fails.
        /// </summary>
        static float GameTime(Play play, string time)
        {
            var status = play.Lines.Find(line => line.Contains($" {time}  status"));
            return float.Parse(Regex.Match(status, @"game time ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Saved progress with every tutorial done and this top score.</summary>
        static string TopScore(int score) => Play.TutorialsDone.Replace("}}", ",\"TopScore\":" + score + "}}");

        [Fact]
        public void WindowsKeysPauseStepAndCaptureAndShareHandsTheImageToTheIntent()
        {
            var play = new Play(Play.TutorialsDone, null, "1.5 key P", "2.5 key LeftBracket", "3.5 key P", "4 key O", "5.5 key S", "5.6 click Share");
            Application.platform = RuntimePlatform.WindowsPlayer;
            play.Run(5.5f);
            // Ends the run at once with a drown reason, so the Share click scripted at 5.6 falls
            // within the 0.2 seconds that follow.
            EventManager.Global.Fire(EventNames.Ended, DefeatReason.Drown);
            play.Run(0.2f);

            // P at 1.5 pauses, so between the 2.00 and 3.00 status lines game time moves only by
            // the LeftBracket step at 2.5, which must be 0.005 to 0.03 seconds; after P at 3.5 it
            // moves on.
            Assert.InRange(GameTime(play, "3.00") - GameTime(play, "2.00"), 0.005f, 0.03f);
            Assert.True(GameTime(play, "4.00") > GameTime(play, "3.00"));
            var files = Directory.GetFiles(play.Data, "*.png").Select(Path.GetFileName).ToList();
            // The O capture leaves one PNG for each listed size (landscape, 4:3 and portrait),
            // each named with a _WxH suffix, plus one file named only by digits.
            foreach (var size in new[] { "1920x1080", "2048x1536", "1080x1920" }) Assert.Contains(files, file => file.EndsWith($"_{size}.png"));
            Assert.Contains(files, file => Regex.IsMatch(file, @"^\d+\.png$"));
            // Sharing is checked through the printed intent call, which must pass share.png from
            // the data folder as a file URI.
            Assert.True(play.Printed($"putExtra(android.intent.extra.STREAM, android.net.Uri.fromFile(file://{play.Data}/share.png))"));
        }

        [Fact]
        public void BotGhostSailsAheadAndCrashesWhenPassed()
        {
            // One second first so SocialManager exists before its ghost list is replaced by a
            // single entry scoring 15.
            var play = new Play(Play.TutorialsDone).Run(1f);
            SocialManager.Instance.GhostData = new List<GhostData> { new GhostData { PlayerName = "Ada", Score = 15 } };
            play.Run(15f);

            Assert.True(play.Printed("text GhostScore: 15m"));
            Assert.True(play.Printed("| ghost Ada x "));
            Assert.True(play.Printed("text rewardtext(Clone): PASSED!"));
        }

        [Fact]
        public void SignedOutGhostIsTheOwnTopScoreJustAheadElseTheFirstBot()
        {
            new Play(TopScore(120)).Run(1f);

            // With a top score of 120, a start at 100 gives the player's own ghost; at 130 the own
            // score is behind, so the first bot, Kai, is used; at 145 there is none.
            var own = SocialManager.Instance.GetGhostData(100);
            Assert.True(own.IsMe);
            Assert.Equal(120, own.Score);
            Assert.Equal(LocalizationManager.Instance.CurrentLocalization.Me, own.PlayerName);
            Assert.Equal("Kai", SocialManager.Instance.GetGhostData(130).PlayerName);
            Assert.Null(SocialManager.Instance.GetGhostData(145));
        }

        [Fact]
        public void OwnGhostIsNotPassedDuringTheIntroOnlyByThePlayingRaft()
        {
            // Seed 3 and a top score of 34: passing 40 m during the intro must not print the new
            // top score text.
            var play = new Play(3, TopScore(34)).RunUntil(() => WorldManager.Instance?.DistanceInMeters > 40).RunUntilAlive();
            Assert.False(play.Printed("NEW TOP SCORE!"));

            // Only while the raft plays is the own ghost passed, within 10 simulated seconds,
            // printing the reward text and crashing its sailor.
            play.RunUntil(() => play.Printed("text rewardtext(Clone): NEW TOP SCORE!"), 10f);
            Assert.True(play.Printed("animator GhostSailor: Crashed"));
        }

        [Fact]
        public void AndroidActivatesPlayGamesAndSignedOutButtonsDoNothing()
        {
            var play = new Play(Play.TutorialsDone, null, "1.1 click Leaderboard", "1.2 click Achievements");
            Application.platform = RuntimePlatform.Android;
            play.Run(1f);
            EventManager.Global.Fire(EventNames.Ended, DefeatReason.Drown);
            play.Run(0.3f);

            Assert.True(play.Printed("PlayGamesPlatform activated"));
            // Each of the two clicks asks for sign-in and is refused, so two refusals are printed
            // and the manager stays signed out.
            Assert.Equal(2, play.Lines.Count(line => line.Contains("sign-in refused")));
            Assert.False(SocialManager.Instance.Authenticated);
            // The Achievements click still registers as a button press, yet prints no Social
            // message.
            Assert.True(play.Printed("click Achievements (scale"));
            Assert.False(play.Printed("Social: no"));
        }
    }
}
