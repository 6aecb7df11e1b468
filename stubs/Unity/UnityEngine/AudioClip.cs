// Stand-in for Unity's AudioClip (UnityEngine); not the engine.
using System;

namespace UnityEngine
{
    /// <summary>Sample data (channels interleaved) that the host makes with Create and fills with SetData; nothing plays.</summary>
    public sealed class AudioClip : Object
    {
        private float[] data = new float[0];

        public int samples => channels == 0 ? 0 : data.Length / channels;
        public int channels { get; private set; }

        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, frequency = frequency, channels = channels, data = new float[lengthSamples * channels] };
        }

        /// <summary>Copies the samples from offsetSamples on into data, as many as fit.</summary>
        public bool GetData(float[] data, int offsetSamples) => Copy(this.data, offsetSamples, data, 0);

        /// <summary>Writes data into the clip from offsetSamples on, as much as fits.</summary>
        public bool SetData(float[] data, int offsetSamples) => Copy(data, 0, this.data, offsetSamples);

        private static bool Copy(float[] from, int fromIndex, float[] to, int toIndex)
        {
            Array.Copy(from, fromIndex, to, toIndex, Math.Max(0, Math.Min(from.Length - fromIndex, to.Length - toIndex)));
            return true;
        }
    }
}
