using UnityEngine;
using WelmeVex.Components.Managers;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers.Enums;
using Xunit;

namespace WelmeVex.Tests
{
    public class PauseAndLocalizationTests
    {
        static string Status(Play play, string time) => play.Lines.Find(line => line.Contains($" {time}  status"));

        [Fact]
        public void PauseShowsLevelAndQuestsStopsTimeAndMutesUntilContinue()
        {
            var play = new Play(Play.TutorialsDone, null, "1 click Pause", "2 click Continue").Run(3f);

            Assert.True(play.Printed("text Pause.Level: LEVEL 1"));
            Assert.True(play.Printed("text Pause.Quest1: SAIL 150M (0%)"));
            Assert.Contains("scale 0.00", Status(play, "2.00"));
            Assert.Contains("world -80dB", Status(play, "2.00"));
            Assert.Contains("scale 1.00", Status(play, "3.00"));
            Assert.Contains("world 0dB", Status(play, "3.00"));
        }

        [Fact]
        public void FocusLossPausesOnlyWhileTheRaftIsAlive()
        {
            var play = new Play(Play.TutorialsDone, null, "5 focus false", "5.5 focus true").RunUntilAlive();
            Assert.False(play.Printed("animator Pause: Show"));

            Engine.SendFocus(false);
            Assert.True(play.Printed("animator Pause: Show"));
        }

        [Fact]
        public void SystemLanguageChosenThenNextLanguageShownAndSaved()
        {
            var play = new Play(Play.TutorialsDone, null, "1 click NextLanguage", "1.1 click Pause");
            Application.systemLanguage = SystemLanguage.German;
            play.Run(1.2f);

            Assert.True(play.Printed("text GameOver.Quest1: SEGLE 150 M (0%)"));
            Assert.True(play.Printed("text Pause.Quest1: NAVEGA 150 M (0%)"));
            Assert.Equal(Languages.Spanish, LocalDataHelper.Localization);
        }

        [Fact]
        public void SavedLanguageWinsAndNextPreviousWrapAround()
        {
            var prefs = "{\"Ints\":{\"WaveTutorialComplete\":1,\"RiseTutorialComplete\":1,\"DiveTutorialComplete\":1,\"Localization\":10}}";
            var play = new Play(prefs, null, "1 click NextLanguage", "1.1 click Pause", "1.2 click Continue", "1.3 click PreviousLanguage", "1.4 click Pause");
            Application.systemLanguage = SystemLanguage.German;
            play.Run(1.5f);

            Assert.True(play.Printed("text GameOver.Quest1: 150m航海する (0%)"));
            Assert.True(play.Printed("text Pause.Quest1: SAIL 150M (0%)"));
            Assert.True(play.Printed("text Pause.Quest1: 150m航海する (0%)"));
        }

        [Theory]
        [InlineData(SystemLanguage.Japanese, Languages.Japanese)]
        [InlineData(SystemLanguage.Dutch, Languages.English)]
        public void DefaultLanguageIsTheSystemLanguageWhenListedElseEnglish(SystemLanguage system, Languages expected)
        {
            Application.systemLanguage = system;
            Assert.Equal(expected, Localization.DefaultLanguage);
        }
    }
}
