/*
 * Drives game runs through Play and the Input class, changing the mouse button, pointer or keys
 * between simulated frames, then checks the raft, the printed log lines and the score layer.
 * SailToAMegaWave starts a seeded run, HoldOnAWave carries that run on until a wave lifts the
 * raft, and tests continue from the Play they return. The time test instead builds a bare scene
 * with only the component, sound and time managers.
 */
using UnityEngine;
using UnityEngine.Audio;
using WelmeVex.Components;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Components.UI;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Host;
using WelmeVex.Components.World;
using Xunit;

namespace WelmeVex.Tests
{
    // Controls, action chains and style points, time.
    public class ControlsTests
    {
        /// <summary>
        /// Advances exactly one frame, so Press(true) followed by Press(false) gives a press
        /// lasting a single frame, the tap the first test uses.
        /// </summary>
        static void Press(bool down)
        {
            Input.SetMouseButton(0, down);
            Engine.Frame(Game.FrameTime);
        }

        // Seed 41 brings a Mega wave first after the start, high enough to launch from.
        static Play SailToAMegaWave() => new Play(41, Play.TutorialsDone).RunUntilAlive();

        // Holds from when the next wave starts to lift the raft off the water until it floats.
        static Play HoldOnAWave(Play play)
        {
            var raft = play.Game.Scene.Raft;
            Input.mousePosition = new Vector3(960f, 540f, 0f);
            // Waits for the raft to come below height 2, then for the wave offset under it to pass
            // 3, so the hold starts while the water is rising.
            play.RunUntil(() => raft.transform.localPosition.y < 2f).RunUntil(() => WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(raft.transform.position).y > 3f);
            Press(true);
            return play.RunUntil(() => raft.IsFloating, 5f);
        }

        [Fact]
        public void TapTiltsHoldFloatsPointerSteersAndSTogglesSlowMotion()
        {
            var play = SailToAMegaWave();
            var raft = play.Game.Scene.Raft;
            play.RunUntil(() => raft.transform.localPosition.y < 2f).Run(0.5f);
            float level = raft.BodyAngle;
            Press(true);
            Press(false);
            play.RunUntil(() => raft.BodyAngle > level + 5f, 0.3f);

            HoldOnAWave(play);
            float floating = raft.BodyAngle;
            // Raising the pointer from y 540 to 900 while floating must turn the body more than 5
            // within 0.3.
            Input.mousePosition = new Vector3(960f, 900f, 0f);
            play.Run(0.3f);
            Assert.True(raft.BodyAngle > floating + 5f);
            Press(false);

            Input.SetKey(KeyCode.S, true);
            play.Run(0.1f);
            Input.SetKey(KeyCode.S, false);
            play.Run(0.1f);
            // Slow motion scales time to 0.1 and the fixed step with it: 0.02 × 0.1 = 0.002.
            Assert.Equal(0.1f, Time.timeScale, 3);
            Assert.Equal(0.002f, Time.fixedDeltaTime, 4);
            Input.SetKey(KeyCode.S, true);
            play.Run(0.1f);
            Assert.Equal(1f, Time.timeScale, 3);
        }

        [Fact]
        public void JumpBecomesAChainThatCompletesIntoThePoints()
        {
            var play = HoldOnAWave(SailToAMegaWave());
            var raft = play.Game.Scene.Raft.transform;
            // With distance and clearance weighted 0, the chain's bonus can be compared with the
            // rise measured between the Jump and JumpEnd lines.
            ActionManager.Instance.JumpDistanceFactor = ActionManager.Instance.JumpClearanceFactor = 0f;
            ActionManager.Instance.JumpHeightFactor = 1f; // the bonus is then the height the jump gained: at least what the raft rises from here
            play.RunUntil(() => play.Lines.Exists(line => line.EndsWith(" Jump")), 3f);
            float start = raft.localPosition.y;
            Press(false);
            play.RunUntil(() => play.Lines.Exists(line => line.EndsWith(" JumpEnd")), 5f);
            float height = raft.localPosition.y - start;
            play.RunUntil(() => play.Printed("text Game.Chain(Clone): JUMP +"), 5f);
            string jump = play.Lines.Find(line => line.Contains("text Game.Chain(Clone): JUMP +"));
            // The bonus is the number after the last '+', so "JUMP +12" parses to 12, which must
            // be at least the measured rise.
            Assert.True(int.Parse(jump.Substring(jump.LastIndexOf('+') + 1)) >= height);
            Assert.Equal(0f, GameLayer.Instance.SpiritPoints);

            play.Run(4f);
            Assert.True(GameLayer.Instance.SpiritPoints > 0f);
            // The label shows SpiritPoints truncated by the int cast, so 41.7 points read "41".
            Assert.Equal(((int)GameLayer.Instance.SpiritPoints).ToString(), GameLayer.Instance.PointsText.text);
        }

        [Fact]
        public void GlidesAndDivesAreDetectedAndScoredByTheirLength()
        {
            var play = new Play(Play.TutorialsDone).RunUntilAlive().Run(1f);
            var raft = play.Game.Scene.Raft;
            raft.Disable = true;

            // Half gravity for 1.5 counts as a glide, whose chain text is already printed before
            // GlideEnd.
            raft.GravityFactor = 0.5f;
            play.Run(1.5f);
            Assert.True(play.Printed("GlideStart"));
            Assert.True(play.Printed("text Game.Chain(Clone): GLIDE +"));
            raft.GravityFactor = 1f;
            play.Run(0.2f);
            Assert.True(play.Printed("GlideEnd"));
            Assert.True(play.Printed("Quest GlideDistance"));

            // Holding the raft 20 below the surface starts a dive; its chain text is checked only
            // after DiveEnd.
            raft.transform.localPosition = raft.transform.localPosition.Y(-20f);
            play.Run(1.5f);
            Assert.True(play.Printed("DiveStart"));
            raft.transform.localPosition = raft.transform.localPosition.Y(0f);
            play.Run(0.2f);
            Assert.True(play.Printed("DiveEnd"));
            Assert.True(play.Printed("text Game.Chain(Clone): DIVE +"));

            play.Run(3.5f);
            Assert.True(GameLayer.Instance.SpiritPoints > 0f);
        }

        [Fact]
        public void ChainsAddABonusPerLinkAndCompleteOnDefeat()
        {
            new Play(Play.TutorialsDone).RunUntilAlive();
            var layer = GameLayer.Instance;

            layer.AddChain("A +10", 10);
            layer.AddChain("B +20", 20);
            layer.AddChain("C +30", 30);
            layer.CompleteChain();
            // Links worth 10, 20 and 30 sum to 60 yet complete to 120, while the lone 10 link
            // below adds just 10 (120 to 130).
            Assert.Equal(120f, layer.SpiritPoints);
            Assert.Equal(string.Format(LocalizationManager.Instance.CurrentLocalization.ChainFormat, 3, 120), layer.ChainTexts[0].text);

            layer.AddChain("D +10", 10);
            EventManager.Global.Fire(GameEvents.Defeat, DefeatReason.Bomb);
            Assert.Equal(130f, layer.SpiritPoints);
        }

        [Fact]
        public void TimeManagerSlowsPausesAndResumesScaledAndFixedTime()
        {
            Bare.Reset();
            Bare.Add<ComponentManager>("ComponentManager");
            var mixer = new AudioMixer();
            Bare.Add<SoundManager>("Sound", s => { s.AudioMixer = mixer; s.WorldLowpassMinFrequency = 600f; s.WorldLowpassMaxFrequency = 22000f; });
            var time = Bare.Add<TimeManager>("Time", t => { t.MinRate = 0.1f; t.AudioMixer = mixer; });

            // The shared mixer shows the slowdown through the sound manager: at slow speed the
            // lowpass cutoff sits at WorldLowpassMinFrequency, 600.
            time.ToSlow();
            mixer.GetFloat("WorldLowpassCutoffFrequency", out float lowpass);
            Assert.Equal(600f, lowpass);
            // Pause mutes the world volume to -80 and zeroes both time values; ten frames then add
            // no fixed steps.
            time.Pause();
            mixer.GetFloat("WorldVolume", out float volume);
            Assert.Equal(-80f, volume);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, Time.fixedDeltaTime);
            int steps = Engine.FixedStepCount;
            Bare.Frames(10);
            Assert.Equal(steps, Engine.FixedStepCount);

            // Resume returns to the slow rate from MinRate, not to normal: 0.1, with a fixed step
            // of 0.002.
            time.Resume();
            Assert.Equal(0.1f, Time.timeScale, 3);
            Assert.Equal(0.002f, Time.fixedDeltaTime, 4);
            time.ToNormal(0.5f);
            Bare.Frames(31);
            Assert.Equal(1f, Time.timeScale, 3);
            Assert.Equal(0.02f, Time.fixedDeltaTime, 4);

            // an instant change ends a tween still running
            time.ToSlow(0.5f);
            Bare.Frames(5);
            time.ToNormal();
            Bare.Frames(5);
            Assert.Equal(1f, Time.timeScale, 3);
        }
    }
}
