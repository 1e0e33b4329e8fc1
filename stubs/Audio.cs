// Stand-in for the Unity engine: AudioClip, AudioSource, AudioSettings and the AudioMixer's exposed parameters.
// Sources are really rendered (StandInHost.Frame mixes them and passes each through its OnAudioFilterRead
// components); the mixer only keeps its parameters and snapshot, its own effects are not rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public enum AudioSpeakerMode { Mono = 1, Stereo = 2 }

    public static class AudioSettings
    {
        internal static long renderedFrames;

        public static int outputSampleRate => 48000;
        public static AudioSpeakerMode speakerMode => AudioSpeakerMode.Stereo;

        /// <summary>Seconds of output rendered so far.</summary>
        public static double dspTime => renderedFrames / (double)outputSampleRate;
    }

    public sealed class AudioClip : Object
    {
        float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] source, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(source, 0, data, start, Math.Min(source.Length, data.Length - start));
            return true;
        }

        internal float Sample(int frame, int channel) => data[frame * channels + Math.Min(channel, channels - 1)];
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip clipField;
        double position;
        bool playing, paused;

        public float pitch = 1f;
        public bool playOnAwake = true;
        public float spatialBlend;

        public AudioClip clip
        {
            get => clipField;
            set
            {
                clipField = value;
                position = 0;
            }
        }

        public bool isPlaying => playing && !paused && clipField;

        public float time
        {
            get => clipField ? (float)(position / clipField.frequency) : 0f;
            set => position = clipField ? value * (double)clipField.frequency : 0;
        }

        /// <summary>Starts the clip from its current time, or resumes it after Pause.</summary>
        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Pause() => paused = playing;

        void OnEnable()
        {
            if (playOnAwake && clipField) Play();
        }

        /// <summary>Reads the clip at the source's pitch into an interleaved buffer, silence past its end.</summary>
        internal void Render(float[] buffer, int outChannels)
        {
            double step = pitch * clipField.frequency / (double)AudioSettings.outputSampleRate;
            for (int frame = 0; frame < buffer.Length / outChannels; frame++)
            {
                int index = (int)position;
                if (index >= clipField.samples)
                {
                    playing = false;
                    position = 0;
                    Array.Clear(buffer, frame * outChannels, buffer.Length - frame * outChannels);
                    return;
                }
                float frac = (float)(position - index);
                int next = Math.Min(index + 1, clipField.samples - 1);
                for (int ch = 0; ch < outChannels; ch++)
                    buffer[frame * outChannels + ch] = clipField.Sample(index, ch) * (1f - frac) + clipField.Sample(next, ch) * frac;
                position += step;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>The exposed parameters set so far, for the host to read.</summary>
        public IReadOnlyDictionary<string, float> Parameters => parameters;

        /// <summary>The snapshot last transitioned to, for the host to read.</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public sealed class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; }

        public AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public void TransitionTo(float timeToReach) => audioMixer.CurrentSnapshot = this;
    }
}
