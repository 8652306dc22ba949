using System.IO;
using System.Linq;
using Evlemex.OccupyMars.Sounds;
using Evlemex.OccupyMars.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J97: radio and playlists. Start: NAudioImporter reading the player's music folder (StreamingAssets/Music)
/// when it starts, then the radio's RadioPanel: opened (SetContent), two tracks clicked into the playlist, named and
/// saved (SavePlaylist), the game saved, the playlist deleted (DeletePlaylistButton), and the save loaded: the new
/// scene's importer gives the playlist back after the buildings; a new game started afterwards holds none.</summary>
public class J97_RadioPlaylists : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    /// <summary>A mono 16-bit PCM WAV file of <paramref name="samples"/> samples.</summary>
    static void Wav(string path, int samples)
    {
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(samples * 2);
        for (int i = 0; i < samples; i++) w.Write((short)(i * 37 % 2000));
    }

    static GameObject Part(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static AudioButtonTemplate Track(GameObject holder)
    {
        var go = Part(holder, "Track", false);
        var t = go.AddComponent<AudioButtonTemplate>();
        t.button = go.AddComponent<Button>();
        t.image = go.AddComponent<Image>();
        Set(t, "buttonText", Part(go, "Text").AddComponent<TextMeshProUGUI>());
        return t;
    }

    /// <summary>The music importer and the radio's panel, as the gameplay scene and its touchscreen hold them.</summary>
    static RadioPanel Radio()
    {
        var importer = new GameObject("Music importer").AddComponent<NAudioImporter>();
        var go = new GameObject("Radio panel");
        go.SetActive(false);
        var panel = go.AddComponent<RadioPanel>();
        Set(panel, "contentCanvas", Part(go, "Content").AddComponent<CanvasGroup>());
        Set(panel, "audioImport", importer);
        var name = Part(go, "Name").AddComponent<TMP_InputField>();
        name.textComponent = Part(name.gameObject, "Text").AddComponent<TextMeshProUGUI>();
        Set(panel, "playlistNameContainer", name);
        var tracks = Part(go, "Tracks");
        var playlistHolder = Part(go, "Playlist");
        Set(panel, "audioButtonTemplate", Track(tracks));
        Set(panel, "playlistButtonTemplate", Track(playlistHolder));
        Set(panel, "playlistButtonTempContainer", Part(go, "Hidden tracks").transform);
        var dots = Part(go, "Dots");
        Part(dots, "Label");
        Part(dots, "Dot").AddComponent<Image>();
        Set(panel, "playlistCounter", dots.transform);
        var dot = Part(go, "Dot template", false);
        dot.AddComponent<Image>();
        Set(panel, "counterTemplate", dot.transform);
        Set(panel, "playlistNumber", 3);
        Set(panel, "playButtonImage", Part(go, "Play").AddComponent<Image>());
        var navigation = Part(go, "Navigation").AddComponent<RadioPanelNavigation>();
        Set(navigation, "radioPanel", panel);
        Set(navigation, "playlistButtonsHolder", playlistHolder.transform);
        var radio = Part(go, "Radio", false).AddComponent<RadioTrigger>();
        panel.radioPrefab = radio;
        Set(panel, "radioPanelNavigation", navigation);
        GameScene.Deserialized(go);
        go.SetActive(true);
        return panel;
    }

    [Fact]
    public void TracksImportedPlaylistSavedDeletedAndLoaded()
    {
        string music = Path.Combine(Application.streamingAssetsPath, "Music");
        Directory.CreateDirectory(music);
        Wav(Path.Combine(music, "dune.wav"), 4000);
        Wav(Path.Combine(music, "storm.wav"), 2500);
        File.WriteAllBytes(Path.Combine(music, "broken.wav"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        File.WriteAllText(Path.Combine(music, "notes.txt"), "not music");
        RadioPanel panel = null;
        var scene = GameScene.NewFreePlay(false, _ => panel = Radio());
        scene.DataManager.ClickStartButton(); // the loading screen's start button
        var importer = Get<NAudioImporter>(panel, "audioImport");
        Assert.True(importer.finished);
        Assert.Equal(new[] { ("dune.wav", 4000), ("storm.wav", 2500) }, importer.playerAudio.Select(c => (c.name, c.samples)).OrderBy(c => c.name));
        Assert.Equal(2, panel.AudioButtons.Count);
        var name = Get<TMP_InputField>(panel, "playlistNameContainer");

        // Opened, both tracks clicked in, named and saved.
        panel.SetContent();
        foreach (var track in new[] { "storm.wav", "dune.wav" }) panel.AudioButtons.Single(b => b.Clip.name == track).button.onClick.Invoke();
        name.text = "Evening";
        panel.SavePlaylist();
        var playlists = scene.SoundManager.PlaylistClips;
        Assert.Single(playlists);
        Assert.Equal("Evening", playlists[0].playlistName);
        Assert.Equal(new[] { "storm.wav", "dune.wav" }, playlists[0].playlist.Select(c => c.name));

        // The game saved, the playlist deleted, the save loaded: the playlist comes back with the imported clips.
        scene.SaveAndLoad(() =>
        {
            panel.DeletePlaylistButton();
            Assert.Empty(playlists);
        });
        importer = Get<NAudioImporter>(panel, "audioImport"); // the new scene's
        Assert.True(importer.finishedLoading);
        var playlist = Assert.Single(playlists); // the sound manager is kept across loads
        Assert.Equal("Evening", playlist.playlistName);
        Assert.Equal(new[] { importer.playerAudio.Single(c => c.name == "storm.wav"), importer.playerAudio.Single(c => c.name == "dune.wav") }, playlist.playlist);

        // A new game started after this one: the sound manager, kept, holds none of this game's playlists.
        GameScene.OnNextLoad(_ => panel = Radio());
        DataManager.Instance.NewFreePlay(false);
        Frames(10);
        Assert.NotSame(importer, Get<NAudioImporter>(panel, "audioImport"));
        Assert.Empty(playlists);
    }
    [Fact]
    public void ARadioBuiltBesideThePlayerInANewGameFindsHimInRange()
    {
        RadioPanel panel = null;
        var scene = GameScene.NewFreePlay(false, _ => panel = Radio());
        scene.DataManager.ClickStartButton();
        Set(Touchscreen.Instance, "radioPanel", panel);
        GameScene.Crosshair(); // the HUD's prompts
        J16_FatigueCold.Tablet(scene); // the wrist tablet the radio page opens on
        // A radio built three steps from the player, who stands still (no trigger entry): its range sphere as the prefab holds it.
        var go = new GameObject("Radio");
        go.SetActive(false);
        go.transform.position = scene.Player.transform.position + Vector3.right * 3f; // inside its 4 m sphere, not within 2 m
        var radio = go.AddComponent<RadioTrigger>();
        var sphere = go.AddComponent<SphereCollider>();
        sphere.radius = 4f;
        Set(radio, "radioTrigger", sphere);
        Set(radio, "radioSource", go.AddComponent<AudioSource>());
        Set(radio, "playerTag", "Player");
        go.SetActive(true);
        Frames(2);
        Assert.True(radio.IsPlayerInThisRadioRange);
        radio.OnInteract(scene.Player); // the player uses it: the tablet's radio page opens on this radio
        Assert.Same(radio, panel.radioPrefab);
    }
}
