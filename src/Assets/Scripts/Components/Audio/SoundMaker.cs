/*
 * Plays audio clips through pooled Sound objects. Every Play overload funnels into the one that
 * takes a position. That overload fetches a Sound from the ComponentManager pool by key, copies
 * the mixer group and options onto its AudioSource, moves it, then either plays it once or loops
 * it. Each SoundMaker tracks at most one looping Sound, in Loop. Starting another loop or calling
 * Stop ends the tracked one, while one-shot Sounds are not kept.
 */
using WelmeVex.Factory;
using WelmeVex;
using WelmeVex.Components.Managers;
using UnityEngine;
using UnityEngine.Audio;

namespace WelmeVex.Components.Audio
{
    /// <summary>
    /// Per-call playback settings. Default and UI differ only in SpatialBlend, where 1 is fully
    /// positional and 0 plays flat wherever the Sound sits.
    /// </summary>
    public struct SoundMakerOptions
    {
        public static SoundMakerOptions Default = new SoundMakerOptions() { Loop = false, Volume = 1f, Pitch = 1f, SpatialBlend = 1f };
        public static SoundMakerOptions UI = new SoundMakerOptions() { Loop = false, Volume = 1f, Pitch = 1f, SpatialBlend = 0f };

        public bool Loop;
        public float Volume;
        public float Pitch;
        public float SpatialBlend;
        /// <summary>
        /// Start offset in seconds, written to AudioSource.time before playback.
        /// </summary>
        public float Time;
    }

    public class SoundMaker : BaseComponent
    {
        public bool Global;
        public string SoundKey;
        public AudioMixerGroup MixerGroup;
        
        public static SoundMakerOptions DefaultOptions = new SoundMakerOptions();

        protected Sound Loop;
        
        public virtual Sound Play(AudioClip audio, AudioMixerGroup mixerGroup = null, string key = null) {
            return Play(audio, SoundMakerOptions.Default, mixerGroup, key);
        }
        
        public virtual Sound Play(AudioClip audio, SoundMakerOptions options, AudioMixerGroup mixerGroup = null, string key = null)
        {
            return Play(audio, transform.position, options, mixerGroup, key);
        }
        
        /// <summary>
        /// Returns null without touching the pool when audio is null. A null mixerGroup falls back
        /// to the MixerGroup field. loop is cleared first so a pooled Sound reused after a looping
        /// play does not keep that flag.
        /// </summary>
        public virtual Sound Play(AudioClip audio, Vector3 position, SoundMakerOptions options, AudioMixerGroup mixerGroup = null, string key = null) {
            if (audio != null) {
                Sound sound = GetSound(key);

                sound.AudioSource.outputAudioMixerGroup = mixerGroup ?? MixerGroup;
                sound.AudioSource.pitch = options.Pitch;
                sound.AudioSource.volume = options.Volume;
                sound.AudioSource.spatialBlend = options.SpatialBlend;

                sound.transform.position = position;

                sound.AudioSource.time = options.Time;
                sound.AudioSource.loop = false;
                
                if (options.Loop)
                {
                    // The previously tracked loop is stopped before the new Sound replaces it, so
                    // a second looping call leaves just one loop playing.
                    Stop();
                    Loop = sound;
                    Loop.Loop(audio);
                }
                else
                {
                    sound.Play(audio);
                }

                return sound;
            }

            return null;
        }
        
        public Sound GetSound(string key = null)
        {
            // An explicit key wins; without one, the SoundKey field picks the pool.
            return ComponentManager.Instance.GetPooledComponent<Sound>(PoolableKeyFactory.Get(key ?? SoundKey));
        }
        
        public virtual void Stop()
        {
            if (Loop != null)
            {
                Loop.Stop();
                Loop = null;
            }
        }
    }
}
