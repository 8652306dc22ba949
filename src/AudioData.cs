/// <summary>What an importer tells of a decoded file: samples across all channels, sample rate and channels.</summary>
public struct AudioData
{
    public readonly int lengthSamples;
    public readonly int sampleRate;
    public readonly int channels;

    public AudioData(int lengthSamples, int sampleRate, int channels)
    {
        this.lengthSamples = lengthSamples;
        this.sampleRate = sampleRate;
        this.channels = channels;
    }
}
