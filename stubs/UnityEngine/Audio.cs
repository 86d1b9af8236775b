// Stand-in for the Unity engine: plain audio. Clips have a length and no samples; a
// source's time advances while it plays and it stops at the clip's end unless it loops;
// a mixer keeps the values set on it. Nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();

        /// <summary>Stand-in only: raised each time a source starts to play, for the host to show.</summary>
        public static event Action<AudioSource> Played;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] float position;
        [NonSerialized] bool isPlayingFlag;

        public bool isPlaying => isPlayingFlag;

        public float time
        {
            get => position;
            set => position = value;
        }

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            isPlayingFlag = true;
            if (!playing.Contains(this)) playing.Add(this);
            Played?.Invoke(this);
        }

        public void Stop()
        {
            isPlayingFlag = false;
            position = 0f;
            playing.Remove(this);
        }

        internal override void OnDeactivated() => Stop();

        internal static void Advance(float deltaTime)
        {
            foreach (var source in playing.ToArray())
            {
                if (source.destroyed || !source.isActiveAndEnabled)
                {
                    source.Stop();
                    continue;
                }
                source.position += deltaTime * Math.Abs(source.pitch);
                float length = source.clip != null ? source.clip.length : 0f;
                if (source.position < length) continue;
                if (source.loop && length > 0f) source.position %= length;
                else source.Stop();
            }
        }

        internal static void Reset()
        {
            playing.Clear();
            Played = null;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
