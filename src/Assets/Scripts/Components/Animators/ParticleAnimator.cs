/*
 * Pooled wrapper around a ParticleSystem on the same object that plays the system, or a single
 * burst, and then deactivates itself. Play records the start time, and Update compares Time.time
 * against StartTime plus ParticleDuration; looping plays are left running until Deactivate is
 * called. Deactivate stops and clears the particles before handing the object back to the base
 * class.
 */
using System.Collections;
using WelmeVex.Components.Pooling;
using WelmeVex.Factory;
using UnityEngine;

namespace WelmeVex.Components.Animators
{
    public class ParticleAnimator : KeyedPoolable
    {
        public ParticleSystem Particles { get; protected set; }
        public float Duration;
        protected float StartTime;
        protected bool Played;
        protected bool Loop;
        protected float ParticleDuration
        {
            get
            {
                // Duration 2 gives 2 whatever the system says; Duration 0 with a system whose main
                // duration is 5 gives 5.
                return( Duration > 0f || Particles == null ) ? Duration : Particles.main.duration;
            }
        }
        protected ParticleSystem.Burst[] Bursts = new ParticleSystem.Burst[1];

        protected override void Awake()
        {
            base.Awake();

            this.Particles = GetComponent< ParticleSystem >();
        }

        protected void Update()
        {
            // in the middle of a stopping play
            if( Played && !Loop && Time.time > StartTime + ParticleDuration )
            {
                Played = false;

                Deactivate();
            }
        }

        public float Play( bool loop = false )
        {
            // reset settings
            this.Particles.Stop();
            // Stopping first makes Play restart the system from the beginning even if it was
            // already playing.
            this.Particles.Play();
            this.Loop = loop;
            this.StartTime = Time.time;
            this.Played = true;
            
            return ParticleDuration;
        }

        public void Stop() 
        {
            if( Particles != null )
                Particles.Stop();
        }

        public float Burst( int particles )
        {
            // The count is cast to short, so it only holds values up to 32767.
            Bursts[0].minCount = Bursts[0].maxCount = (short)particles;
            Particles.emission.SetBursts( Bursts );
            
            return Play();
        }

        IEnumerator DoAnimate( int particles ) 
        {
            ResetParticles();

            Particles.Emit( particles );

            yield return new WaitForSeconds( Duration );

            Deactivate();
        }

        private void ResetParticles()
        {
            if( Particles != null )
            {
                if( Particles.isPlaying )
                    Particles.Stop();

                if( Particles.IsAlive() )
                    Particles.Clear();
            }
        }

        public override void Deactivate()
        {
            ResetParticles();

            base.Deactivate();
        }
    }
}
