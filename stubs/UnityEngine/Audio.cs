// Stand-in for the Unity engine (UnityEngine.dll): audio clips and sources, the microphone device and the audio mixer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        internal float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }

        // Decodes a 16-bit PCM WAV file; null when the bytes are not one.
        internal static AudioClip FromWav(byte[] wav)
        {
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF")
            {
                return null;
            }
            int channels = 1, frequency = 44100;
            for (int at = 12, size; at + 8 <= wav.Length && (size = BitConverter.ToInt32(wav, at + 4)) >= 0; at += 8 + size + (size & 1))
            {
                string chunk = Encoding.ASCII.GetString(wav, at, 4);
                if (chunk == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, at + 10);
                    frequency = BitConverter.ToInt32(wav, at + 12);
                }
                else if (chunk == "data")
                {
                    AudioClip clip = Create("wav", Math.Min(size, wav.Length - at - 8) / 2 / channels, channels, frequency, false);
                    for (int i = 0; i < clip.data.Length; i++)
                    {
                        clip.data[i] = BitConverter.ToInt16(wav, at + 8 + i * 2) / 32768f;
                    }
                    return clip;
                }
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip audioClip;
        bool paused;

        public float time;
        public bool isPlaying { get; private set; }

        // As in Unity, a new clip stops the source and rewinds it.
        public AudioClip clip
        {
            get { return audioClip; }
            set { Stop(); audioClip = value; }
        }

        public void Play()
        {
            isPlaying = audioClip != null;
            paused = false;
        }

        public void Stop()
        {
            isPlaying = paused = false;
            time = 0;
        }

        public void Pause()
        {
            paused |= isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            if (paused)
            {
                Play();
            }
        }

        internal void Advance(float seconds)
        {
            if (isPlaying && (time += seconds) >= audioClip.length)
            {
                Stop();
            }
        }
    }

    // The microphone device: the clip fills as game time passes with the samples of the WAV file that
    // RAP_MICROPHONE names (its first channel), and with silence past its end or where it is unset.
    // The machine has one device, the default, which a null name reaches; another name starts none.
    public static class Microphone
    {
        internal class Recording
        {
            public AudioClip clip;
            public AudioClip input;
            public float startedAt;
            public int written;
            public bool loop;
        }

        internal static Recording recording;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            // Unity also takes an empty device name as the default microphone. This stub starts
            // nothing and returns null for it, as for any name other than null.
            if (deviceName != null)
            {
                Debug.Log("Microphone: no device named " + deviceName);
                return null;
            }
            string file = Environment.GetEnvironmentVariable("RAP_MICROPHONE");
            recording = new Recording
            {
                clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false),
                input = file != null ? AudioClip.FromWav(File.ReadAllBytes(file)) : AudioClip.Create("silence", 0, 1, frequency, false),
                startedAt = Time.time,
                loop = loop
            };
            return recording.clip;
        }

        public static void End(string deviceName)
        {
            // The device name is ignored and any recording is dropped, while Unity ends the
            // recording of the named device.
            recording = null;
        }

        internal static void Advance()
        {
            Recording r = recording;
            if (r == null)
            {
                return;
            }
            int target = (int)((Time.time - r.startedAt) * r.clip.frequency);
            for (target = r.loop ? target : Math.Min(target, r.clip.samples); r.written < target; r.written++)
            {
                r.clip.data[r.written % r.clip.samples] = r.written < r.input.samples ? r.input.data[r.written * r.input.channels] : 0;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly AudioMixerGroup[] groups;

        public AudioMixer(params string[] groupNames)
        {
            groups = groupNames.Select(n => new AudioMixerGroup { name = n }).ToArray();
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g.name.Contains(subPath)).ToArray();
        }

        /// <summary>
        /// This stub stores any name and returns true. Unity returns false and sets nothing when
        /// the name is not a parameter the mixer exposes.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            // Here a name reads back only after SetFloat, while in Unity an exposed parameter has
            // a value from the start.
            return parameters.TryGetValue(name, out value);
        }
    }
}
