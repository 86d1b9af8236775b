/*
 * Spawns pooled particle effects (ripple, splash, crash, hit) at given positions. Each method
 * fetches a ParticleAnimator from ComponentManager's pool by a string key, places it, often sets
 * its burst count through one shared burst array, and plays it. Floatable's Awake copies the four
 * keys from its particle config, and its physics update calls the splash and ripple spawners.
 */
using WelmeVex.Components.Animators;
using WelmeVex.Components.World;
using WelmeVex.Factory;
using UnityEngine;

namespace WelmeVex.Components.Characters
{
    public class FloatableParticles : MonoBehaviour
    {
        public string RippleParticleKey;
        public string SplashParticleKey;
        public string CrashParticleKey;
        public string HitParticleKey;

        /// <summary>
        /// Shared by every spawn call: each call overwrites element 0's counts before passing the
        /// array to SetBursts, so it holds only the latest request's count.
        /// </summary>
        protected ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[1];

        /// <summary>
        /// Generic variant with no key check and no burst change, so the pooled effect's emission
        /// settings are left as they are.
        /// </summary>
        public virtual void SpawnParticles(string particleKey, Vector3 position)
        {
            var particle = ComponentManager.Instance.GetPooledComponent<ParticleAnimator>(PoolableKeyFactory.Get(particleKey));
            particle.transform.localPosition = position;
            particle.Play();
        }

        public virtual void SpawnParticles(string particleKey, Vector3 position, Quaternion rotation, short particleCount)
        {
            var particle = ComponentManager.Instance.GetPooledComponent<ParticleAnimator>(PoolableKeyFactory.Get(particleKey));
            particle.transform.localPosition = position;
            particle.transform.localRotation = rotation;
            // Equal min and max counts fix the burst at exactly particleCount particles.
            bursts[0].minCount = bursts[0].maxCount = particleCount;
            particle.Particles.emission.SetBursts(bursts);
            particle.Play();
        }

        public virtual void SpawnRippleParticles(Vector3 position, short particleCount)
        {
            // An empty or null key disables this effect: the call returns before touching the
            // pool.
            if (string.IsNullOrEmpty(RippleParticleKey)) return;

            var particle = ComponentManager.Instance.GetPooledComponent<ParticleAnimator>(PoolableKeyFactory.Get(RippleParticleKey));
            particle.transform.localPosition = position;
            bursts[0].minCount = bursts[0].maxCount = particleCount;
            particle.Particles.emission.SetBursts(bursts);
            particle.Play();
        }

        public virtual void SpawnSplashParticles(Vector3 position, float rotation, short particleCount)
        {
            if (string.IsNullOrEmpty(SplashParticleKey)) return;

            var particle = ComponentManager.Instance.GetPooledComponent<ParticleAnimator>(PoolableKeyFactory.Get(SplashParticleKey));
            particle.transform.localPosition = position;
            // Example: a surface angle of 0 gives an x rotation of -70 degrees; Floatable clamps
            // the angle to -45..120 first, so x spans -115 to 50.
            particle.transform.localRotation = Quaternion.Euler(-70f + rotation, -90f, 0);
            bursts[0].minCount = bursts[0].maxCount = particleCount;
            particle.Particles.emission.SetBursts(bursts);
            // The module is a struct that forwards to its particle system, so setting x on this
            // local copy changes the live effect; a world velocity of 10 gives a drift of 7.
            var velocityModule = particle.Particles.velocityOverLifetime;
            velocityModule.x = new ParticleSystem.MinMaxCurve
            {
                constant = WorldManager.Instance.WorldVelocity * 0.7f
            };
            particle.Play();
        }

        public virtual void SpawnCrashParticles(Vector3 position, float rotation, short particleCount)
        {
            if (string.IsNullOrEmpty(CrashParticleKey)) return;

            var particle = ComponentManager.Instance.GetPooledComponent<ParticleAnimator>(PoolableKeyFactory.Get(CrashParticleKey));
            particle.transform.localPosition = position;
            particle.transform.localRotation = Quaternion.Euler(-70f + rotation, -90f, 0);
            bursts[0].minCount = bursts[0].maxCount = particleCount;
            particle.Particles.emission.SetBursts(bursts);
            particle.Play();
        }

        public virtual void SpawnHitParticles(Vector3 position)
        {
            if (string.IsNullOrEmpty(HitParticleKey)) return;

            var particle = ComponentManager.Instance.GetPooledComponent<ParticleAnimator>(PoolableKeyFactory.Get(HitParticleKey));
            particle.transform.localPosition = position;
            var velocityModule = particle.Particles.velocityOverLifetime;
            // Unlike splashes, hit particles drift at the full world velocity.
            velocityModule.x = new ParticleSystem.MinMaxCurve
            {
                constant = WorldManager.Instance.WorldVelocity
            };
            particle.Play();
        }
    }
}
