// Stand-in for the Unity engine's assets and helpers (AudioClip, Microphone, TextAsset,
// JsonUtility, Resources, RangeAttribute, WaitForSeconds, WaitUntil, Coroutine), written from the
// scripts' calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float[] data;

        public int samples
        {
            get { return data.Length; }
        }

        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Samples counts every channel here, so a stereo clip reports twice what Unity's
            // samples gives, which counts per channel; the stream flag is ignored.
            return new AudioClip { name = name, data = new float[lengthSamples * channels], frequency = frequency };
        }

        public bool SetData(float[] samplesToSet, int offsetSamples)
        {
            for (int i = 0; i < samplesToSet.Length; i++)
            {
                data[(offsetSamples + i) % data.Length] = samplesToSet[i];
            }
            return true;
        }

        /// <summary>
        /// Reads from the offset on, wrapping around the clip's end.
        /// </summary>
        public bool GetData(float[] samplesToFill, int offsetSamples)
        {
            for (int i = 0; i < samplesToFill.Length; i++)
            {
                samplesToFill[i] = data[(offsetSamples + i) % data.Length];
            }
            return true;
        }
    }

    /// <summary>
    /// A device: the host hands it the sound it hears (Hear, the stand-in's own); Start records
    /// that sound into a clip, and the position moves on with the engine's time.
    /// </summary>
    public static class Microphone
    {
        private static AudioClip heard;
        private static AudioClip recording;
        private static float startTime;
        private static bool looping;

        public static string[] devices
        {
            // Always one fixed device, whereas Unity lists the microphones actually present.
            get { return new[] { "Stand-in microphone" }; }
        }

        public static void Hear(AudioClip sound)
        {
            heard = sound;
        }

        internal static void Reset()
        {
            heard = null;
            recording = null;
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            // The device name is ignored, and the clip holds a copy of the heard sound from its
            // start instead of live input.
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            if (heard != null)
            {
                float[] sound = new float[clip.samples];
                heard.GetData(sound, 0);
                clip.SetData(sound, 0);
            }
            looping = loop;
            startTime = Time.time;
            recording = clip;
            return clip;
        }

        public static int GetPosition(string deviceName)
        {
            AudioClip clip = recording;
            if (clip == null)
            {
                return 0;
            }
            long position = (long)((Time.time - startTime) * clip.frequency);
            return (int)(looping ? position % clip.samples : Math.Min(position, clip.samples));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    /// <summary>
    /// Gives what the host put under a path (Put, the stand-in's own). A GameObject put there is a
    /// prefab: it leaves the scene and gets no messages.
    /// </summary>
    public static class Resources
    {
        private static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        public static void Put(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.isAsset = true;
            }
            assets.Add(new KeyValuePair<string, Object>(path, asset));
        }

        internal static void Reset()
        {
            assets.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Find<T>(assets.Where(a => string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Find<T>(assets.Where(a => string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase)
                || a.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))).ToArray();
        }

        private static IEnumerable<T> Find<T>(IEnumerable<KeyValuePair<string, Object>> found) where T : Object
        {
            foreach (var pair in found)
            {
                T asset = pair.Value as T ?? (pair.Value as GameObject)?.GetComponent<T>();
                if (asset != null)
                {
                    yield return asset;
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped, unlike Unity's RangeAttribute, which keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class Coroutine
    {
        internal bool done;
    }
}
