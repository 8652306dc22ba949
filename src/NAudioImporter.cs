/*
 * Decodes audio files through NAudio for the AudioImporter base class and keeps radio playlists in
 * the save data. Initialize opens the reader that GetInfo, GetSamples and Cleanup share, so it has
 * to succeed before those are used. Playlists are saved with ES2 as lists of clip names. On load
 * they are rebuilt by matching those names against playerAudio once the inherited finished flag is
 * set. SoundManager.PlaylistInitialized stays false from OnEnable until a new game starts, no
 * saved entry is found, or the rebuild completes.
 */
using NAudio.Wave;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
#pragma warning disable CS0618 // Type or member is obsolete

public class NAudioImporter : AudioImporter
{
    AudioFileReader reader;
    ISampleProvider sampleProvider;

    WaveFormat format;
    int lengthSamples;
    [SerializeField]
    private string saveFileId = "radioPlaylists";

    private void OnEnable()
    {
        // Stays false until a new game starts or OnPlaylistLoad or WaitToUpdateSoundManager completes.
        MonoSingleton<SoundManager>.Instance.PlaylistInitialized = false;
        DataManager.OnSaveData += OnPlaylistSave;
        DataManager.OnLoadDataAfterBuildings += OnPlaylistLoad;
        DataManager.OnNewGame += OnNewGame;
    }


    private void OnDisable()
    {
        DataManager.OnSaveData -= OnPlaylistSave;
        DataManager.OnLoadDataAfterBuildings -= OnPlaylistLoad;
        DataManager.OnNewGame -= OnNewGame;
        // Cleared on disable, so after the component is enabled again the playlists count as
        // uninitialized until one of the paths above completes.
        MonoSingleton<SoundManager>.Instance.PlaylistInitialized = false;
    }

    private void OnNewGame()
    {
        MonoSingleton<SoundManager>.Instance.PlaylistClips.Clear();
        // A new game starts with no playlists and marks loading as finished at once.
        finishedLoading = true;
        MonoSingleton<SoundManager>.Instance.PlaylistInitialized = true;
    }

    protected override bool Initialize(string path_)
    {
        try
        {
            reader = new AudioFileReader(path_);
            sampleProvider = reader.ToSampleProvider();
            return true;
        }
        catch
        {
            // Any exception from opening or converting the file is reported as false instead of
            // being thrown.
            return false;
        }
    }

    protected override void Cleanup()
    {
        // Cleanup can run when no reader is open. Clearing both fields means a later Initialize
        // starts from scratch.
        if (reader != null)
            reader.Dispose();
        reader = null;
        sampleProvider = null;
    }

    protected override AudioData GetInfo()
    {
        format = reader.WaveFormat;
        // Length is in bytes, so dividing by bytes per sample gives the total sample count across
        // all channels. For example, 3,528,000 bytes at 32 bits gives 3,528,000 / 4 = 882,000
        // samples.
        lengthSamples = (int)reader.Length / (format.BitsPerSample / 8);
        return new AudioData(
            lengthSamples,
            format.SampleRate,
            format.Channels
        );
    }

    protected override int GetSamples(float[] buffer, int offset, int count)
    {
        // Returns the number of samples actually read, which can be lower than count near the end
        // of the stream.
        return sampleProvider.Read(buffer, offset, count);
    }
    private void OnPlaylistSave()
    {
        List<PlaylistContainerES2> playlists = new List<PlaylistContainerES2>();

        foreach (var playlist in MonoSingleton<SoundManager>.Instance.PlaylistClips)
        {
            // A failure in one playlist is logged and only that playlist is left out, so the
            // others are still saved.
            try
            {
                List<string> clipNames = new List<string>();
                foreach (AudioClip clip in playlist.playlist)
                {
                    clipNames.Add(clip.name);
                }
                playlists.Add(new PlaylistContainerES2(clipNames, playlist.playlistName));
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        // Written under the saveFileId tag, which is the same key OnPlaylistLoad checks and reads.
        ES2.Save(playlists, "GameData?tag=" + saveFileId);
    }

    private void OnPlaylistLoad()
    {
        try
        {
            // With no saved entry, the current PlaylistClips are left untouched and loading counts
            // as done.
            if (ES2.Exists("GameData?tag=" + saveFileId) == false)
            {
                finishedLoading = true;
                MonoSingleton<SoundManager>.Instance.PlaylistInitialized = true;
                return;
            }

            List<PlaylistContainerES2> playlistClips = new List<PlaylistContainerES2>();
            playlistClips = ES2.LoadList<PlaylistContainerES2>("GameData?tag=" + saveFileId);

            StartCoroutine(WaitToUpdateSoundManager(playlistClips));
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private IEnumerator WaitToUpdateSoundManager(List<PlaylistContainerES2> playlistClips)
    {
        // Waits until the inherited finished flag is true before reading playerAudio.
        yield return new WaitUntil(() => finished == true);
        MonoSingleton<SoundManager>.Instance.PlaylistClips.Clear();

        foreach (PlaylistContainerES2 playlist in playlistClips)
        {
            List<AudioClip> clips = new List<AudioClip>();

            foreach (string clipName in playlist.clipNames)
            {
                // Only the first clip with a matching name is taken. Names with no match are
                // skipped, and a playlist left with no clips is not added.
                foreach (var clip in playerAudio)
                {
                    if (clip.name == clipName)
                    {
                        clips.Add(clip);
                        break;
                    }
                }
            }

            if (clips.Count > 0)
            {
                MonoSingleton<SoundManager>.Instance.PlaylistClips.Add(new PlaylistsContainer(clips, playlist.playlistName));
            }
        }
        finishedLoading = true;
        MonoSingleton<SoundManager>.Instance.PlaylistInitialized = true;
    }
}
