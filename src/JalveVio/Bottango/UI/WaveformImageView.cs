namespace JalveVio.Bottango.UI
{
    using Articulation;
    using UnityEngine;

    /// <summary>
    /// The waveform of the part of an audio clip that a keyframe plays: one peak (0 to 1) per
    /// column, over the keyframe's length or the clip's, whichever is shorter.
    /// </summary>
    public class WaveformImageView : MonoBehaviour
    {
        [SerializeField] private int columns = 256;

        public float[] peaks { get; private set; } = new float[0];

        public void SetData(AudioClip audioClip, AudioKeyframe keyframe)
        {
            float[] samples = new float[audioClip.samples * audioClip.channels];
            audioClip.GetData(samples, 0);
            int usedSamples = Mathf.Min(samples.Length, Mathf.RoundToInt(keyframe.length * audioClip.frequency) * audioClip.channels);

            peaks = new float[columns];
            for (int i = 0; i < usedSamples; i++)
            {
                int column = (int)((long)i * columns / usedSamples);
                peaks[column] = Mathf.Max(peaks[column], Mathf.Abs(samples[i]));
            }
        }
    }
}
