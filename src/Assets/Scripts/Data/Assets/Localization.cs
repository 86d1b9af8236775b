/*
 * Holds one language's display strings as a Unity ScriptableObject asset. The Multiline attribute
 * makes each text field a multi-line box in the Inspector. LocalizationId is the value
 * LocalizationPack matches when it searches its list. The static DefaultLanguage property picks a
 * starting language from the device's system language and falls back to English.
 */
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Data.Assets
{
    public class Localization : ScriptableObject
    {
        /// <summary>
        /// Key compared by LocalizationPack.GetByLocalizationId. The first asset in a pack with a
        /// matching value wins, so a later asset with the same value is never returned.
        /// </summary>
        public Languages LocalizationId;
        public string LocalizationName;

        /// <summary>
        /// [Multiline] changes only the Inspector editor to a text area; the stored value is an
        /// ordinary string that may hold line breaks.
        /// </summary>
        [Multiline]
        public string Me;
        [Multiline]
        public string DefeatPlayer;
        [Multiline]
        public string NewTopScore;

        [Multiline]
        public string TapTutorial;
        [Multiline]
        public string SlideDownTutorial;
        [Multiline]
        public string JumpTutorial;
        [Multiline]
        public string GlideDiveTutorial;
        [Multiline]
        public string DiveRiseTutorial;

        [Multiline]
        public string SpeedTip;
        [Multiline]
        public string DiveTip;
        [Multiline]
        public string WhaleTip;
        [Multiline]
        public string SharkTip;
        [Multiline]
        public string DrownTip;
        [Multiline]
        public string BombTip;
        [Multiline]
        public string IcebergTip;
        [Multiline]
        public string PentapusTip;
        [Multiline]
        public string StingrayTip;

        [Multiline]
        public string Dive;
        [Multiline]
        public string Glide;
        [Multiline]
        public string Jump;

        [Multiline]
        public string GlideToWaveFront;
        [Multiline]
        public string GlideToWaveTop;
        [Multiline]
        public string DropOnWave;
        [Multiline]
        public string DiveToWave;
        [Multiline]
        public string ChainFormat;
        [Multiline]
        public string DiveUnder;
        [Multiline]
        public string GlideOver;
        [Multiline]
        public string CloseCall;
        [Multiline]
        public string LevelFormat;
        [Multiline]
        public string LevelUp;

        [Multiline]
        public string Bird;
        [Multiline]
        public string Fish;
        [Multiline]
        public string Bomb;
        [Multiline]
        public string Shark;
        [Multiline]
        public string Iceberg;
        [Multiline]
        public string Pentapus;
        [Multiline]
        public string Stingray;
        [Multiline]
        public string Wave;

        [Multiline]
        public string SingleRunQuest;
        [Multiline]
        public string CollectQuest;
        [Multiline]
        public string SailQuest;

        [Multiline]
        public string JumpQuest;
        [Multiline]
        public string GlideQuest;
        [Multiline]
        public string GlideTotalQuest;
        [Multiline]
        public string DiveQuest;
        [Multiline]
        public string DiveTotalQuest;

        [Multiline]
        public string DiveWaveQuest;
        [Multiline]
        public string DiveWaveChainQuest;
        [Multiline]
        public string AerialWaveQuest;
        [Multiline]
        public string DiveCatchWaveQuest;
        [Multiline]
        public string WaveDropQuest;

        [Multiline]
        public string GlideOverQuest;
        [Multiline]
        public string DiveUnderQuest;
        [Multiline]
        public string DivePastQuest;
        [Multiline]
        public string AvoidWhaleQuest;

        [Multiline]
        public string SpiritScoreTotalQuest;
        [Multiline]
        public string SpiritScoreChainQuest;
        [Multiline]
        public string SpiritChainCountQuest;

        /// <summary>
        /// Computed on every read from Application.systemLanguage and never cached, so it follows
        /// the device setting at the moment of the call.
        /// </summary>
        public static Languages DefaultLanguage
        {
            get
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Russian:
                        return Languages.Russian;
                    case SystemLanguage.German:
                        return Languages.German;
                    case SystemLanguage.Spanish:
                        return Languages.Spanish;
                    case SystemLanguage.Portuguese:
                        return Languages.Portugese;
                    case SystemLanguage.French:
                        return Languages.French;
                    case SystemLanguage.Italian:
                        return Languages.Italian;
                    // Both the generic Chinese value and ChineseTraditional resolve to
                    // TraditionalChinese; only ChineseSimplified yields SimplifiedChinese.
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.Chinese:
                        return Languages.TraditionalChinese;
                    case SystemLanguage.ChineseSimplified:
                        return Languages.SimplifiedChinese;
                    case SystemLanguage.Korean:
                        return Languages.Korean;
                    case SystemLanguage.Japanese:
                        return Languages.Japanese;
                }
                // Any system language without a case above, Unknown included, falls through to
                // English.
                return Languages.English;
            }
        }
    }
}
