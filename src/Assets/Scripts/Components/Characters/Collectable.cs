/*
 * Pickup that handles a CollisionHit from its own GameObject's event manager. It spawns optional
 * particles and a reward text from pools, bumps the bird or fish count on GameLayer and changes
 * world velocity by Speed. It then announces CollectableCollected globally with itself as data,
 * plays its sound and returns its Poolable to the pool.
 */
using WelmeVex.Components.Audio;
using WelmeVex.Components.Animators;
using WelmeVex.Components.Managers;
using WelmeVex.Components.Pooling;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Factory;
using WelmeVex.Helpers.Enums;
using UnityEngine;
using UnityEngine.Audio;

namespace WelmeVex.Components.Characters
{
    public class Collectable : BaseComponent
    {
        static int[] EventTypes = {
            GameEvents.CollisionHit
        };

        public CollectableType CollectableType;

        public int Reward;
        public float Speed;
        public string RewardText;

        public string ParticleKey;
        public string TextKey;

        public AudioClip Sound;
        public AudioMixerGroup AudioGroup;

        private Poolable Poolable;

        protected override void Awake()
        {
            base.Awake();

            // The sibling Poolable is fetched once here and deactivated after each collection.
            Poolable = GetComponent<Poolable>();
        }
        public override void SubscribeEvents() {
            LocalEventManager.Subscribe(this, EventTypes);
        }

        public override void OnEvent(int eventName, object data)
        {
            switch (eventName) {
                case GameEvents.CollisionHit:
                    if (!string.IsNullOrEmpty(ParticleKey)) {
                        ParticleAnimator particleAnimator = ComponentManager.Instance.GetPooledComponent<ParticleAnimator>(PoolableKeyFactory.Get(ParticleKey));
                        particleAnimator.transform.localPosition = transform.position;

                        // velocityOverLifetime is a module struct whose setters write through to
                        // the particle system. Setting x on this copy therefore matches the
                        // particles' horizontal drift to WorldVelocity.
                        var velocity = particleAnimator.Particles.velocityOverLifetime;
                        velocity.x = new ParticleSystem.MinMaxCurve {
                            constant = WorldManager.Instance.WorldVelocity
                        };
                        particleAnimator.Play(false);
                    }

                    RewardText rewardText = ComponentManager.Instance.GetPooledComponent<RewardText>(PoolableKeyFactory.Get(TextKey));
                    rewardText.transform.localPosition = transform.position;
                    rewardText.Animate(RewardText);

                    // Types other than Bird and Fish change no counter.
                    switch(CollectableType) {
                        case CollectableType.Bird:
                            GameLayer.Instance.AddBird();
                            break;
                        case CollectableType.Fish:
                            GameLayer.Instance.AddFish();
                            break;
                    }

                    WorldManager.Instance.ModifyVelocity(Speed);
                    
                    EventManager.Global.Fire(EventType.CollectableCollected, this);
                    SoundManager.Instance.SharedSoundMaker.Play(Sound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);

                    // Deactivated last, after the sound and effects have read this object's
                    // position.
                    Poolable.Deactivate();
                    break;
            }
        }
    }
}
