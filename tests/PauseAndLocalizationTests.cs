/*
 * Drives whole scripted play sessions to check the pause menu and language selection. Each Play is
 * given saved prefs, optional data and timed inputs such as "5 click Pause", and is then run to a
 * time or state. The tests read its printed lines: UI texts, animator calls, and a status line per
 * time stamp that reports time scale and world volume. Language tests set the system language
 * before running, because the choice is made during the run.
 */
using UnityEngine;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using Xunit;

namespace WelmeVex.Tests
{
    public class PauseAndLocalizationTests
    {
        /// <summary>
        /// Finds the status line stamped with the given time, for example " 6.00  status".
        /// </summary>
        static string Status(Play play, string time) => play.Lines.Find(line => line.Contains($" {time}  status"));

        [Fact]
        public void PauseShowsLevelAndQuestsStopsTimeAndMutesUntilContinue()
        {
            var play = new Play(Play.TutorialsDone, null, "5 click Pause", "6 click Continue").Run(7f);

            Assert.True(play.Printed("text Pause.Level: LEVEL 1"));
            Assert.True(play.Printed("text Pause.Quest1: SAIL 150M (0%)"));
            // One second after Pause, time is stopped and the world mixer sits at −80 dB. After
            // Continue at 6, scale is 1 and the volume is 0 dB.
            Assert.Contains("scale 0.00", Status(play, "6.00"));
            Assert.Contains("world -80dB", Status(play, "6.00"));
            Assert.Contains("scale 1.00", Status(play, "7.00"));
            Assert.Contains("world 0dB", Status(play, "7.00"));
        }

        [Fact]
        public void FocusLossPausesOnlyWhileTheRaftIsAlive()
        {
            // The scripted focus changes at 5 and 5.5 are expected not to show the pause menu.
            // Losing focus once the raft is alive does show it.
            var play = new Play(Play.TutorialsDone, null, "5 focus false", "5.5 focus true").RunUntilAlive();
            Assert.False(play.Printed("animator Pause: Show"));

            Engine.SendFocus(false);
            Assert.True(play.Printed("animator Pause: Show"));
        }

        [Fact]
        public void SystemLanguageChosenThenNextLanguageShownAndSaved()
        {
            var play = new Play(Play.TutorialsDone, null, "5 click Pause", "5.1 click NextLanguage", "5.2 click Continue", "5.3 click Pause");
            // With no saved language, the German system language decides the first texts.
            // NextLanguage then moves to Spanish, and that choice is saved.
            Application.systemLanguage = SystemLanguage.German;
            play.Run(5.4f);

            Assert.True(play.Printed("text GameOver.Quest1: SEGLE 150 M (0%)"));
            Assert.True(play.Printed("text Pause.Quest1: NAVEGA 150 M (0%)"));
            Assert.Equal(Languages.Spanish, LocalDataHelper.Localization);
        }

        [Fact]
        public void SavedLanguageWinsAndNextPreviousWrapAround()
        {
            // Saved Localization 10 is expected to outrank the German system language.
            var prefs = "{\"Ints\":{\"WaveTutorialComplete\":1,\"RiseTutorialComplete\":1,\"DiveTutorialComplete\":1,\"Localization\":10}}";
            var play = new Play(prefs, null, "5 click Pause", "5.1 click NextLanguage", "5.2 click Continue", "5.3 click Pause", "5.4 click PreviousLanguage", "5.5 click Continue", "5.6 click Pause");
            Application.systemLanguage = SystemLanguage.German;
            play.Run(5.7f);

            // Next from the saved language wraps around to English, and Previous comes back. The
            // last Pause text therefore shows the saved language again.
            Assert.True(play.Printed("text GameOver.Quest1: 150m航海する (0%)"));
            Assert.True(play.Printed("text Pause.Quest1: SAIL 150M (0%)"));
            Assert.EndsWith("text Pause.Quest1: 150m航海する (0%)", play.Lines.FindLast(line => line.Contains("text Pause.Quest1")));
        }
    }
}
