/*
 * Scales game time by a speed and a pause multiplier, writing their product into Time.timeScale
 * and scaling Time.fixedDeltaTime from the value captured in Awake. Speed changes are either
 * immediate or tweened by a coroutine. Pause and Resume keep the chosen speed while muting or
 * restoring the world mixer volume.
 */
#region Using Directives

using System.Collections;

using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;

using UnityEngine;
using UnityEngine.Audio;

#endregion

namespace WelmeVex.Components
{
    public class TimeManager : BaseComponent
    {
        #region Properties

        public float MinRate;

        public AudioMixer   AudioMixer;
        #endregion

        #region Members

        protected float     FixedDeltaTime;

        protected float     PauseMultiplier = 1f;
        protected float     Speed = 1f;

        protected Coroutine TweenSpeedCoroutine;

        private static int[] EventTypes = new int[] { GameEvents.Defeat };
        #endregion

        #region Accessors

        public static TimeManager Instance { get; private set; }
        #endregion

        #region Methods
        protected override void Awake()
        {
            base.Awake();

            Instance = this;
            // Captured once so repeated scaling never compounds: with 0.02 and speed 0.5 the
            // physics step is 0.01, and back at speed 1 it returns to 0.02.
            this.FixedDeltaTime = Time.fixedDeltaTime;
        }

        public void ToSlow(float duration = 0f)
        {
            this.ToSpeed(this.MinRate, duration);
        }

        public void ToNormal(float duration = 0f)
        {
            this.ToSpeed(1f, duration);
        }

        public void ToSpeed(float speed, float duration = 0f)
        {
            // Stopping an earlier tween keeps it from overwriting this new speed on its next
            // frame.
            if (this.TweenSpeedCoroutine != null)
            {
                StopCoroutine(this.TweenSpeedCoroutine);
            }

            if (duration == 0f)
            {
                this.SetSpeed(speed);
            }
            else
            {
                this.TweenSpeedCoroutine = StartCoroutine(this.DoTweenSpeed(speed, duration));
            }
        }

        public void SetSpeed(float speed)
        {
            this.Speed = speed;

            Time.fixedDeltaTime = this.FixedDeltaTime * this.Speed * this.PauseMultiplier;
            Time.timeScale = this.Speed * this.PauseMultiplier;

            // Maps speed 1 to 1 and 0.1 to 0, e.g. 0.55 gives 0.5. Pausing leaves this value
            // unchanged because it uses the speed alone.
            SoundManager.Instance.SetWorldLowpassFactor((speed - 0.1f) / 0.9f);
        }

        public void Pause()
        {
            Instance.AudioMixer.SetFloat("WorldVolume", Helpers.Constants.Sound.MuteVolume);

            // A multiplier of 0 gives a timeScale of 0 while Speed is kept, so Resume restores the
            // same rate.
            this.PauseMultiplier = 0f;
            this.SetSpeed(this.Speed);
        }

        public void Resume()
        {
            Instance.AudioMixer.SetFloat("WorldVolume", Helpers.Constants.Sound.DefaultVolume);

            this.PauseMultiplier = 1f;
            this.SetSpeed(this.Speed);
        }

        protected IEnumerator DoTweenSpeed(float speed, float duration)
        {
            float time = 0f;
            float startSpeed = this.Speed;

            while (time < duration)
            {
                // Unscaled time keeps the tween length in real seconds even though the tween
                // changes timeScale itself. Mathf.Lerp clamps, so the last step sets exactly the
                // target.
                time += Time.unscaledDeltaTime;
                this.SetSpeed(Mathf.Lerp(startSpeed, speed, time / duration));
                yield return null;
            }
        }
        #endregion
    }
}
