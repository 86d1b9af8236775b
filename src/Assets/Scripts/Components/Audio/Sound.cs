/*
 * Pooled audio source that plays a clip once and deactivates itself when the clip would end, or
 * loops a clip until Stop. The end time is measured in unscaled time, so time scale does not
 * change it; Activate clears any pending end and restores full volume when the object is reused.
 */
using UnityEngine;
using WelmeVex.Components.Pooling;

namespace WelmeVex.Components.Audio
{
	public class Sound : KeyedPoolable
	{
		public AudioSource AudioSource { get; protected set; }
		protected bool AutoDeactivate = false;
		protected float DeactivateTime;

		protected override void Awake()
		{
			AudioSource = GetComponent< AudioSource >();

			base.Awake();
		}

		public override void Activate()
		{
			// reuse from the pool
			AutoDeactivate = false;
			AudioSource.volume = 1f;

			base.Activate();
		}

		protected void Update()
		{
			if( AutoDeactivate && Time.unscaledTime >= DeactivateTime )
			{
				AutoDeactivate = false;

				Deactivate();
			}
		}

		public void Play( AudioClip audio, float time = 0f )
		{
			// configure
			this.AudioSource.clip = audio;
			this.AudioSource.time = time;

			// play
			this.AudioSource.Play();

			// deactivate 
			DeactivateTime = Time.unscaledTime + audio.length - time;
			// Starting 2 s into a 10 s clip schedules deactivation 8 s from now.
			AutoDeactivate = true;
		}

		public void Loop( AudioClip audio )
		{
			// configure track
			AudioSource.loop = true;
			AudioSource.clip = audio;

			// play track
			AudioSource.Play();
		}

		public void Stop()
		{
			AudioSource.Stop();

			// deactivate 
			Deactivate();
		}
	}
}
