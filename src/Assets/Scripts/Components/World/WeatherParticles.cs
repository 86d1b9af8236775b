/*
 * Ties weather particle drift and placement to world speed. Awake caches the particles' x velocity
 * range, and SetWorldVelocity offsets that range by the world velocity and slides the emitter
 * between two positions.
 */
using UnityEngine;

namespace WelmeVex.Components.World
{
    public class WeatherParticles : MonoBehaviour
    {
        #region Properties
        public ParticleSystem Particles;
        public Vector3 MinVelocityPosition;
        public Vector3 MaxVelocityPosition;

        protected float MinVelocity;
        protected float MaxVelocity;
        #endregion

        #region Unity Methods
        protected void Awake()
        {
            MinVelocity = Particles.velocityOverLifetime.x.constantMin;
            MaxVelocity = Particles.velocityOverLifetime.x.constantMax;
        }
        #endregion

        #region Core Methods
        public void SetWorldVelocity(float velocity)
        {
            if (Particles.isPlaying)
            {
                ParticleSystem.VelocityOverLifetimeModule module = Particles.velocityOverLifetime;
                module.x = new ParticleSystem.MinMaxCurve
                {
                    constantMax = MaxVelocity + velocity,
                    constantMin = MinVelocity + velocity
                };

                // The fraction uses the negated velocity and is clamped by Vector3.Lerp. With
                // config speeds 10 and 30, velocity -20 gives 0.5, halfway between the two
                // positions.
                transform.localPosition = Vector3.Lerp(MinVelocityPosition, MaxVelocityPosition, (-velocity - WorldManager.Instance.Config.MinVelocity)/(WorldManager.Instance.Config.MaxVelocity - WorldManager.Instance.Config.MinVelocity));
            }
        }
        #endregion
    }
}
