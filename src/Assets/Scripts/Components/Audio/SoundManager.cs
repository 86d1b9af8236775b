/*
 * Holds the scene-wide sound makers and drives a low-pass cutoff on the AudioMixer from two
 * factors. The smaller factor is used, so either one can muffle world audio. Both factors go back
 * to 1, the fully open cutoff, whenever a WorldVelocityUpdated event arrives.
 */
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using UnityEngine;
using UnityEngine.Audio;

namespace WelmeVex.Components.Audio
{
    public class SoundManager : BaseComponent
    {
        static int[] EventTypes = {
            EventType.WorldVelocityUpdated
        };

        public static SoundManager Instance { get; private set; }

        public SoundMaker SharedSoundMaker;
        public SoundMaker UISoundMaker;
        public AudioMixer AudioMixer;

        public float WorldLowpassMaxFrequency;
        public float WorldLowpassMinFrequency;

        float MaxWorldLowpassFactor = 1f;
        float WorldLowpassFactor = 1f;
                
        protected override void Awake()
        {
            base.Awake();

            // Set after base.Awake, which has already registered this component and subscribed its
            // events.
            Instance = this;
        }

        public override void SubscribeEvents()
        {
            EventManager.Global.Subscribe(this, EventTypes);
        }

        public override void OnEvent(int eventName, object data)
        {
            switch (eventName)
            {
                case EventType.WorldVelocityUpdated:
                    SetMaxWorldLowpassFactor(1f);
                    SetWorldLowpassFactor(1f);
                    break;
            }
        }

        public void SetMaxWorldLowpassFactor(float factor)
        {
            MaxWorldLowpassFactor = factor;

            UpdateWorldLowpassFrequency();
        }

        public void SetWorldLowpassFactor(float factor)
        {
            WorldLowpassFactor = factor;

            UpdateWorldLowpassFrequency();
        }

        private void UpdateWorldLowpassFrequency() {
            // Mathf.Lerp clamps its factor to 0..1. With a minimum of 500, a maximum of 20000 and
            // factors 1 and 0.5, the cutoff is 500 + 0.5 × 19500 = 10250.
            float frequency = Mathf.Lerp(WorldLowpassMinFrequency, WorldLowpassMaxFrequency, Mathf.Min(MaxWorldLowpassFactor, WorldLowpassFactor));

            AudioMixer.SetFloat("WorldLowpassCutoffFrequency", frequency);
        }
    }
}
