/*
 * Loads the .mp3 and .wav files in the Music folder under streaming assets into AudioClips at
 * Start, and leaves the decoding of each format to subclasses. For each matching file, LoadClips
 * calls Initialize and then GetInfo. It then runs Decode, which pulls chunks through GetSamples
 * into the clip, and finishes with Cleanup. The private fields hold the current file's state
 * between these calls. After the last file, Triggered fires and finished becomes true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public abstract class AudioImporter : MonoBehaviour
{
    public bool finished = false;

    public bool finishedLoading;

    protected string path = Application.streamingAssetsPath + "/Music/";

    public List<AudioClip> playerAudio = new List<AudioClip>();
    
    
    
    private AudioClip audioClip;

    private AudioData data;

    private FileInfo[] fileInfo;

    private FileInfo file;

    private int bufferSize = 262144;
    private float[] buffer;

    private int index;

    private int read;

    public event Action Triggered;

    /// <summary>
    /// Keys are matched with the dictionary's default case-sensitive comparer, so a file ending in
    /// .MP3 is not picked up.
    /// </summary>
    private readonly Dictionary<string, AudioType> audioExtensions = new Dictionary<string, AudioType>
    {
        { ".mp3", AudioType.MPEG },
        { ".wav", AudioType.WAV }
    };

    private void Start()
    {
        LoadClips();
    }

    private void LoadClips()
    {
        fileInfo = new DirectoryInfo(path).GetFiles();
        foreach (FileInfo fileInf in fileInfo)
        {
            file = fileInf;
            if (audioExtensions.ContainsKey(file.Extension))
            {
                // A file the decoder could not open is skipped.
                if (!Initialize(path + file.Name)) continue;
                data = GetInfo();
                // lengthSamples counts interleaved samples across all channels, so dividing by
                // channels gives the clip length in frames: a stereo file with 600000 samples
                // gives 300000 frames.
                audioClip = AudioClip.Create(file.Name, data.lengthSamples / data.channels, data.channels, data.sampleRate, false);
                Decode();
                playerAudio.Add(audioClip);
                
                Cleanup();
            }
        }

        Triggered?.Invoke();

        finished = true;
    }
    
    private void Decode()
    {
        index = 0;
        buffer = new float[bufferSize];
        while (index < data.lengthSamples)
        {
            read = GetSamples(buffer, 0, bufferSize);
            // Decoding ends early when nothing more is read and less than one buffer of samples
            // remains.
            if (read == 0 && data.lengthSamples - index < bufferSize)
            {
                break;
            }

            // On the last chunk the buffer is cut to the samples actually read. For 600000 samples
            // this happens on the third read, which returns 75712 samples after 524288.
            if (read + index >= data.lengthSamples)
            {
                Array.Resize(ref buffer, read);
            }

            SetData();
            index += read;
        }
    }

    private void SetData()
    {
        if (audioClip == null)
        {
            return;
        }

        // The clip offset is in frames, so the interleaved sample index is divided by the channel
        // count: 524288 samples of stereo starts at frame 262144.
        audioClip.SetData(buffer, index / data.channels);
    }
    
    protected abstract bool Initialize(string path_);

    protected abstract AudioData GetInfo();

    protected abstract int GetSamples(float[] buffer, int offset, int count);

    protected abstract void Cleanup();
}
