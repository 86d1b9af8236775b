/*
 * Checks the theme switch and the game's sounds by running a Play and reading the shared
 * materials, weather particles, the AudioSource play hook and the sound mixer. The theme test
 * samples the ocean colour during the change and after it, so its timing is tested; the audio test
 * changes speed, holds the S key and presses pause in order, reading the mixer after each step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;
using WelmeVex.Helpers.Enums;
using Xunit;

namespace WelmeVex.Tests
{
    public class ThemesAndAudioTests
    {
        [Fact]
        public void KeyTShiftsSharedMaterialsAndWeatherToNextTheme()
        {
            var play = new Play(Play.TutorialsDone, null, "1.5 key T").Run(1f);
            var themes = ThemeManager.Instance;
            // This shared material changes colour in place, so later reads of the same object show
            // the change.
            var ocean = themes.SharedTheme.GetMaterials("Ocean").Materials[0];
            var start = ocean.color;
            // The expected theme is the one after the current theme in the list, wrapping at the
            // end: with 4 themes, index 3 gives (3 + 1) % 4 = 0.
            var next = themes.Themes[(themes.Themes.IndexOf(themes.GetTheme(themes.SharedTheme.Name)) + 1) % themes.Themes.Count];
            var target = next.GetMaterials("Ocean").Materials[0].color;

            // At 3 seconds, 1.5 after T, the theme name has switched but the colour is still
            // between start and target; by 4.7 seconds it must equal the target.
            play.Run(2f);
            Assert.Equal(next.Name, themes.SharedTheme.Name);
            Assert.NotEqual(start.ToString(), ocean.color.ToString());
            Assert.NotEqual(target.ToString(), ocean.color.ToString());

            play.Run(1.7f);
            Assert.Equal(target.ToString(), ocean.color.ToString());
            // Rain, snow, thunder volume and mountain caps must each match the new theme's flags.
            Assert.Equal(next.Rain, WorldManager.Instance.RainParticles.Particles.isPlaying);
            Assert.Equal(next.Snow, WorldManager.Instance.SnowParticles.Particles.isPlaying);
            Assert.Equal(next.Lightning, themes.ThunderSounds.volume > 0f);
            Assert.Equal(next.MountainCaps, Object.FindObjectsOfType<Themeable>().Any(t => t.Tag == ThemeableTag.MountainCap));
        }

        [Fact]
        public void SoundsPlayByWaveHeightSpeedSlowMotionAndPause()
        {
            var played = new List<string>();
            var play = new Play(Play.TutorialsDone);
            // Subscribed before the raft is alive so intro sounds are recorded too.
            AudioSource.Played += source => played.Add(source.clip?.name);
            play.RunUntilAlive();
            var waves = WaveManager.Instance;
            // Pitch maps wave height linearly from BaseHeight..MaxHeight onto BasePitch..MaxPitch,
            // to three decimals; a wave halfway between the heights plays at the middle pitch.
            Assert.All(waves.GetWaves(), wave => Assert.Equal(Mathf.Lerp(waves.BasePitch, waves.MaxPitch, (wave.WaveDimension.y - waves.BaseHeight) / (waves.MaxHeight - waves.BaseHeight)), wave.Sound.AudioSource.pitch, 3));
            Assert.Contains("wave", played);
            Assert.Equal("track calm", play.Game.Music);

            WorldManager.Instance.ModifyVelocity(30f);
            play.Run(0.3f);
            Assert.NotEqual("track calm", play.Game.Music);
            var mixer = SoundManager.Instance.AudioMixer;
            // Holding S for 0.1 seconds drives the world lowpass down to its minimum frequency.
            Input.SetKey(KeyCode.S, true);
            play.Run(0.1f);
            Input.SetKey(KeyCode.S, false);
            mixer.GetFloat("WorldLowpassCutoffFrequency", out float lowpass);
            Assert.Equal(SoundManager.Instance.WorldLowpassMinFrequency, lowpass);

            play.Run(0.1f);
            // S is pressed again and pause is clicked mid-slowdown: the cutoff is above its
            // minimum, the world volume sits at -80 dB, and a button click sound plays.
            Input.SetKey(KeyCode.S, true);
            play.Run(0.1f);
            play.Game.Click("Pause");
            mixer.GetFloat("WorldLowpassCutoffFrequency", out lowpass);
            mixer.GetFloat("WorldVolume", out float volume);
            Assert.True(lowpass > SoundManager.Instance.WorldLowpassMinFrequency);
            Assert.Equal(-80f, volume);
            Assert.Contains("button click", played);
        }
    }
}
