/*
 * Read-only holder for decoded audio: the interleaved float samples, their total count, channel
 * count and frequency, filled when saved bytes are turned back into a clip.
 */
namespace nl.SOLLETIX.Managers
{
    internal class AudioClipInfos
    {
        public AudioClipInfos(int sampleLength, int channels, int frequency, float[] samples)
        {
            SampleLength = sampleLength;
            Channels = channels;
            Frequency = frequency;
            Samples = samples;
        }

        public int SampleLength { get; }
        public int Channels { get; }
        public int Frequency { get; }
        public float[] Samples { get; }
    }
}
