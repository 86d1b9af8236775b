/*
 * Plays the Button clip whenever a global ButtonPressed event fires. It uses the UI options so the
 * click is non-positional, and this component's own SoundKey and MixerGroup.
 */
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Components.Audio
{
    public class UISounds : SoundMaker
    {
        static int[] EventTypes = {
            EventType.ButtonPressed
        };

        public AudioClip Button;

        public override void SubscribeEvents()
        {
            EventManager.Global.Subscribe(this, EventTypes);
        }
        
        public override void OnEvent(int eventName, object data)
        {
            switch (eventName)
            {
                case EventType.ButtonPressed:
                    // When Button is null, Play returns without making a sound.
                    Play(Button, SoundMakerOptions.UI);
                    break;
            }
        }

    }
}
