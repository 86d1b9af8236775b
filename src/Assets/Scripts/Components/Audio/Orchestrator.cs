/*
 * Plays background music that follows the character's velocity, crossfading between sounds taken
 * from the shared sound maker. Each Update picks the target track, starts a crossfade when its
 * clip differs from the current one, and restarts the same clip as a new sound once it has played
 * for the configured number of bars. TransitionTo does nothing while InTransition is set, so a
 * change requested during a fade is picked up by a later Update instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using WelmeVex.Components.World;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Components.Audio
{
	public class Orchestrator : MonoBehaviour
	{
		public AudioMixerGroup AudioGroup;
		public AudioTrack[] AudioTracks;
		public float BPM;
		public float Bars;
		public float TransitionDuration;
		protected Sound CurrentTrack;
		protected Sound PastTrack;
		protected bool InTransition;

		protected void Update()
		{
			// Assumes four beats per bar: 8 bars at 120 BPM gives 8 * 4 / 120 * 60 = 16 seconds.
			float trackTime = Bars * 4f / BPM * 60f;

			// 1st track
			if( CurrentTrack == null )
			{
				TransitionTo( AudioTracks[0] );
			}
			// different track
			else
			{
				AudioTrack track = GetTargetTrack();

				// different track clip
				if( track.Audio != CurrentTrack.AudioSource.clip )
				{
					TransitionTo( track );
				}
				// loop
				else if( CurrentTrack.AudioSource.time >= trackTime )
				{
					CurrentTrack = CreateTrack( track, new SoundMakerOptions { Volume = CurrentTrack.AudioSource.volume } );
				}
			}
		}

		protected AudioTrack GetTargetTrack()
		{
			// only play audio when alive
			if( WorldManager.Instance.Character.CharacterState == CharacterState.Alive )
			{
				// Scans from the last track down, so tracks are expected in ascending
				// StartVelocity; the first whose threshold the velocity meets is chosen.
				for( var i = AudioTracks.Length - 1; i >= 0; i-- )
				{
					if( WorldManager.Instance.CharacterVelocity >= AudioTracks[i].StartVelocity )
					{
						return AudioTracks[i];
					}
				}
			}

			return AudioTracks[0];
		}

		protected void TransitionTo( AudioTrack track )
		{
			if( !InTransition )
			{
				// The new clip starts at the old one's playback time, keeping the layers in step.
				float time = CurrentTrack != null ? CurrentTrack.AudioSource.time : 0f;

				// past into present
				PastTrack = CurrentTrack;

				CurrentTrack = CreateTrack( track, new SoundMakerOptions { Time = time } );

				StartCoroutine( DoTransition() );
			}
		}

		protected Sound CreateTrack( AudioTrack audioTrack, SoundMakerOptions options )
		{
			Sound track = SoundManager.Instance.SharedSoundMaker.GetSound();

			track.AudioSource.loop = false;
			track.AudioSource.outputAudioMixerGroup = this.AudioGroup;
			track.AudioSource.volume = options.Volume;
			track.AudioSource.spatialBlend = 0f;
			track.Play( audioTrack.Audio, options.Time );

			return track;
		}

		protected IEnumerator DoTransition()
		{
			InTransition = true;
			float time = 0f;

			while( time < TransitionDuration )
			{
				time += Time.unscaledDeltaTime;

				if( PastTrack )
				{
					PastTrack.AudioSource.volume = Mathf.Lerp( 1f, 0f, time / TransitionDuration );
				}

				if( CurrentTrack )
				{
					CurrentTrack.AudioSource.volume = Mathf.Lerp( 0f, 1f, time / TransitionDuration );
				}

				yield return null;
			}

			InTransition = false;
		}
	}
}
