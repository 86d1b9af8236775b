/*
 * Pooled bomb that reacts to a CollisionHit on its own GameObject's event manager. It sets the
 * Animator's Attacked flag and plays AttackSound as a positional one-shot through the shared
 * SoundMaker. Activate clears the flag, so a reused bomb starts unattacked.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Helpers.Enums;
using WelmeVex.Components.Pooling;

namespace WelmeVex.Components.Characters
{
    public class Bomb : KeyedPoolable
    {
        static string AttackedParameter = "Attacked";
        static int[] EventTypes = {
            GameEvents.CollisionHit
        };

        public Animator Animator;
        public AudioMixerGroup AudioGroup;
        public AudioClip AttackSound;

        public override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // Uses the local manager, so only hits reported on this bomb's own GameObject trigger
            // it.
            LocalEventManager.Subscribe(this, EventTypes);
        }

        public override void OnEvent(int eventName, object data)
        {
            switch (eventName) {
                case GameEvents.CollisionHit:
                    Animator.SetBool(AttackedParameter, true);
                    SoundManager.Instance.SharedSoundMaker.Play(AttackSound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);
                    break;
                default:
                    base.OnEvent(eventName, data);
                    break;
            }
        }

        public override void Activate() {
            base.Activate();

            // Runs after base.Activate, which rewires events.
            Animator.SetBool(AttackedParameter, false);
        }
    }
}
