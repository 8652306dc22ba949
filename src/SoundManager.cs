/*
 * Keeps one audio manager alive across scene loads and routes every request for music, voice
 * alerts and effects through its own audio sources and mixers. Mute flags go to SettingJsonLoader,
 * while mixer levels in decibels are saved and loaded through ES2 under a temporarily switched
 * culture. Music is picked by priority: pushers register with a MusicQueuePlayer, the highest one
 * is faded in, and the base loop takes over when it unregisters. Voice alerts are throttled per
 * clip, then played one after another from a queue whose head is the clip now sounding. Scene
 * loads reset this state: the main menu restarts the menu theme, and the game scene starts the
 * game music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.Sounds;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UltimateSurvival;
using Evlemex.OccupyMars.GameSettings;

/// <summary>
/// MonoSingleton supplies Instance and IsInstanceExist, which Awake uses to keep a single manager.
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    [Serializable]
    public class IdentifiableAudioClip
    {
        public int ID;
        public AudioClip Clip;
    }

    public List<AudioClip> musicClips = new List<AudioClip>();
    public List<AudioClip> backGroundLoop = new List<AudioClip>();
    public List<AudioClip> AlertbackGroundLoop = new List<AudioClip>();
    public List<AudioClip> GoodbackGroundLoop = new List<AudioClip>();
    public List<AudioClip> ExplorebackGroundLoop = new List<AudioClip>();
    public List<AudioClip> IntroBackGroundLoop = new List<AudioClip>();
    public List<AudioClip> RedAlertBackGroundLoop = new List<AudioClip>();

    /// <summary>
    /// Backing field for PlaylistClips, public so Unity serializes it.
    /// </summary>
    public List<PlaylistsContainer> playlistClips = new List<PlaylistsContainer>();

    public List<PlaylistsContainer> PlaylistClips
    {
        get => playlistClips;
        set => playlistClips = value;
    }

    /// <summary>
    /// StartGame creates a new player, which drops every earlier registration. It is null until
    /// then, so PlayLoop and PlayPriorityMusic need StartGame to have run first.
    /// </summary>
    public MusicQueuePlayer musicQueuePlayer { get; private set; }

    /// <summary>
    /// The getter gives false when the key is missing; Boolean.Parse accepts only "True" or
    /// "False", whatever the case.
    /// </summary>
    public bool MasterMute
    {
        get
        {
            return SettingJsonLoader.Loader.GetValue("masterMute", out var value) && Boolean.Parse(value);
        }
        set
        {
            // Muting drops both exposed parameters of the music mixer to -80 dB. The eight effect
            // mixers are left alone; Mute() handles those.
            if (value)
            {
                musicMixer.SetFloat("Volume", masterMuteVolume);
                musicMixer.SetFloat("volumeSfx", masterMuteVolume);
            }
            else
            {
                // The ES2 flag means the mixer levels were saved under the invariant culture, so
                // they are read back with it. Without the flag, the UI culture that wrote them is
                // used. The thread culture is handed back afterwards.
                bool customJson = ES2.Exists($"SettingsData?tag=soundManagerCultureInvariant");
                System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                DataManager.Instance.SaveFileManager.SetCulture(customJson
                    ? System.Globalization.CultureInfo.InvariantCulture
                    : System.Globalization.CultureInfo.CurrentUICulture);

                if (!MusicMute)
                {
                    // This inverts the MusicVolume setter. With both limits at 40, a saved -20 dB
                    // gives (-20+40)/40 = 0.5, and the setter writes 40*0.5-40 = -20 dB back.
                    MusicVolume = (Load(musicMixer) + LowerMusicLimit) / HigherMusicLimit;
                }

                if (!SfxMute)
                {
                    // This inverts the SFXVolume setter: a saved -10 dB gives (-10+30)/40 = 0.5.
                    SFXVolume = (Load(musicMixer, "volumeSfx") + 30f) / 40f;
                }

                DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
            }

            masterMute = value;
            SettingJsonLoader.Loader.SaveValue("masterMute", masterMute.ToString());
        }
    }

    /// <summary>
    /// Setting true silences the music at once. Setting false only stores the flag; the MusicVolume
    /// setter then applies the level through ChangeVolume.
    /// </summary>
    public bool MusicMute
    {
        get
        {
            return SettingJsonLoader.Loader.GetValue("musicMute", out var value) && Boolean.Parse(value);
        }

        set
        {
            if (value)
                musicMixer.SetFloat("Volume", masterMuteVolume);

            SettingJsonLoader.Loader.SaveValue("musicMute", value.ToString());
        }
    }

    /// <summary>
    /// Same pattern as MusicMute, on the music mixer's "volumeSfx" parameter.
    /// </summary>
    public bool SfxMute
    {
        get
        {
            return SettingJsonLoader.Loader.GetValue("SFXMute", out var value) && Boolean.Parse(value);
        }

        set
        {
            if (value)
                musicMixer.SetFloat("volumeSfx", masterMuteVolume);

            SettingJsonLoader.Loader.SaveValue("SFXMute", value.ToString());
        }
    }

    public bool PlayDangerMusic
    {
        get => playDangerMusic;
        set => playDangerMusic = value;
    }

    public bool PlaylistInitialized
    {
        get => playlistInitialized;
        set => playlistInitialized = value;
    }

    /// <summary>
    /// PlayLoop sets this to the clip index only while the radio plays; Awake resets it to 0.
    /// </summary>
    public int CurrentClipID { get; set; }
    public int CurrentPlaylistId { get; set; }
    public RadioTrigger CurrentActiveRadio { get; set; }
    public Queue<AudioClip> AiAudioClips => aiAudioClips;

    /// <summary>
    /// MuteSourcesForPause pauses these sources and mutes mixersToStopWhenPaused.
    /// </summary>
    [SerializeField] private List<AudioSource> sourcesToStopWhenPaused = new List<AudioSource>();
    [SerializeField] private List<AudioMixer> mixersToStopWhenPaused = new List<AudioMixer>();
    [HideInInspector] public List<AudioSource> audioSourcesToPause = new List<AudioSource>();
    public bool canChangeMusicVolume = true;
    public bool canChangeSfxVolume = true;

    /// <summary>
    /// Game time (Time.time) at which each voice clip was last accepted; used to drop repeats
    /// within aiClipDelay seconds.
    /// </summary>
    private Dictionary<AudioClip, float> clipDelays = new Dictionary<AudioClip, float>();
    private float aiClipDelay = 5f;

    [Tooltip(
        "The higher the value, the lower possible volume of the sound: For example: if LowerMusicLimit and HigherMusicLimit are equal (=40), then the volume of the sound will be in the range from -40 to 0")]
    [field: Header("Sound Modifiers")]
    [field: SerializeField]
    public float LowerMusicLimit { get; private set; } = 40;

    /// <summary>
    /// MusicVolume maps a slider s in 0..1 to HigherMusicLimit*s-LowerMusicLimit dB and back. With
    /// both at 40, s = 0.25 gives -30 dB.
    /// </summary>
    [field: SerializeField]
    public float HigherMusicLimit { get; private set; } = 40;

    public List<AudioClip> interfaceClips = new List<AudioClip>();
    public List<AudioClip> weatherClips = new List<AudioClip>();
    public List<AudioClip> alertsClips = new List<AudioClip>();
    public List<AudioClip> envClips = new List<AudioClip>();
    public List<AudioClip> toolsClips = new List<AudioClip>();
    public List<AudioClip> buildingClips = new List<AudioClip>();
    public List<AudioClip> vehicleClips = new List<AudioClip>();
    public List<AudioClip> playerClips = new List<AudioClip>();
    public AudioSource musicAudio;
    public AudioSource menuWindAudio;
    /// <summary>
    /// Awake replaces this with the AudioSource on the child named "SFX ONE SHOOT".
    /// </summary>
    public AudioSource _asOneShoot;
    public AudioSource interfaceSounds;
    public AudioSource envSounds;
    public AudioSource weatherSounds;
    public AudioSource alertsSounds;
    public AudioSource toolsSounds;
    public AudioSource playerSounds;
    public AudioSource additionalSounds;

    [Header("MASTER")] public AudioMixer masterMixer;
    public AudioClip mainManuTheme;
    public AudioClip creditsTheme;
    /// <summary>
    /// Holds both the "Volume" and the "volumeSfx" parameters that the mute properties and the
    /// slider conversions read.
    /// </summary>
    public AudioMixer musicMixer;

    /// <summary>
    /// The first pusher StartGame registers, with musicClips as its list.
    /// </summary>
    [SerializeField] MusicPlayer defaultMusicPlayer;

    public AudioMixer interfaceMixer;
    public AudioMixer weatherMixer;
    public AudioMixer alertsMixer;
    public AudioMixer envMixer;
    public AudioMixer toolsMixer;
    public AudioMixer buildingsMixer;
    public AudioMixer vehicleMixer;
    public AudioMixer playerMixer;

    /// <summary>
    /// Slider fraction behind MusicVolume; sfx below plays the same role for SFXVolume.
    /// </summary>
    [HideInInspector] [Range(0, 1)] public float musicVolume;
    [HideInInspector] [Range(0, 1)] public float sfx;

    [Space(10)] public List<AudioClip> clips = new List<AudioClip>();
    /// <summary>
    /// The MusicVolume and SFXVolume setters write to this mixer, and Start reads from it.
    /// OnSceneLoad starts the game only when it is assigned.
    /// </summary>
    public AudioMixer _am;
    /// <summary>
    /// PlayClip with a follow-up list sets this false; ChangeClipAfter sets it true again when it
    /// switches to the background list.
    /// </summary>
    public bool background = true;
    /// <summary>
    /// FadeClip runs only while this is true and clears it while fading. PlayClipWithFade forces it
    /// true, so fades started there are never blocked.
    /// </summary>
    bool canfade = true;
    public bool canchangesound = true;
    private bool masterMute = false;
    private bool playDangerMusic = false;
    /// <summary>
    /// -80 dB counts as muted. Save never stores this value, so a mute cannot overwrite the real
    /// level.
    /// </summary>
    private const float masterMuteVolume = -80f;
    private const float muteSliderVolume = -20f;
    private const float halfVolume = -10f;
    private const float fullVolume = 0f;
    /// <summary>
    /// While true, PlayPriorityMusic and PlayLoopForTime do nothing, and fades resume the radio at
    /// its saved moment.
    /// </summary>
    public bool radioPlaying = false;
    public Coroutine radioCorutine;
    /// <summary>
    /// The head is the clip now playing; PlayClipAfterEnd removes it when it ends.
    /// </summary>
    readonly Queue<AudioClip> aiAudioClips = new Queue<AudioClip>();
    bool playlistInitialized;

    [SerializeField] static AudioSource _as;

    int index;
    float sfxTmp;

    bool isIgnoreAIClips;

    /// <summary>
    /// The pusher whose music is playing. PlayLoopedMusic does nothing when the highest pusher is
    /// already this one. Clearing it lets the same pusher start again.
    /// </summary>
    IMusicQueuePusher currentMusicQueuePusher;
    /// <summary>
    /// PlayLoop sets this true and scene loads set it false. PlayLoopedMusic quits at once while it
    /// is false.
    /// </summary>
    bool sceneLoaded;
    /// <summary>
    /// Indexes into alertsClips that skip the repeat throttle. A clip missing from alertsClips has
    /// index -1.
    /// </summary>
    [SerializeField] List<int> delayExceptions;
    Coroutine nextSong;
    Coroutine playBaseLoop;

    /// <summary>
    /// Level saved by TurnDownMusicDuringPrioritySfx and put back by TurnUpMusicAfterPrioritySfx.
    /// </summary>
    float previouseMusicVolume;

    /// <summary>
    /// One handle shared by all sources. Any PlayClip call cancels the pending disable of whichever
    /// source was scheduled before, so that source stays enabled.
    /// </summary>
    private Coroutine turnOffAudioCoroutine;

    /// <summary>
    /// The duplicate branch destroys the whole GameObject at once, so a second copy never
    /// subscribes to scene loads.
    /// </summary>
    void Awake()
    {
        if (!IsInstanceExist() || Instance == this)
        {
            DontDestroyOnLoad(Instance);

            // transform.Find returns null when no child has that name, so a renamed child makes
            // Awake throw here.
            index = transform.Find("SFX ONE SHOOT").GetSiblingIndex();
            _asOneShoot = transform.GetChild(index).GetComponent<AudioSource>();

            // Runs before Start, so the saved levels and slider values are in place when Start
            // checks MasterMute.
            Load();

            index = transform.Find("InterfaceAudio").GetSiblingIndex();

            //https://docs.unity3d.com/ScriptReference/SceneManagement.SceneManager-sceneLoaded.html
            SceneManager.sceneLoaded += OnSceneLoad;

            CurrentClipID = 0;
        }
        else
            DestroyImmediate(gameObject);
    }

    /// <summary>
    /// OnSceneLoad calls this again for the game scene. When master mute is on, all eight effect
    /// mixers are saved and dropped to -80 dB.
    /// </summary>
    public void Start()
    {
        if (!MasterMute)
        {
            bool soundsmixer = ES2.Exists($"SettingsData?tag=soundManagerCultureInvariant");
            System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            DataManager.Instance.SaveFileManager.SetCulture(soundsmixer
                ? System.Globalization.CultureInfo.InvariantCulture
                : System.Globalization.CultureInfo.CurrentUICulture);

            Load(_am);
            Load(_am, "volumeSfx");
            DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
        }
        else
        {
            Mute();
        }
    }

    private void OnDisable()
    {
        //https://docs.unity3d.com/ScriptReference/SceneManagement.SceneManager-sceneLoaded.html
        SceneManager.sceneLoaded -= OnSceneLoad;
    }

    /// <summary>
    /// Ducks music under an important effect. Muted stays muted; 0 dB becomes -14 dB; any other
    /// level v becomes -20+(20+v)*0.3, so -10 dB becomes -17 dB. Each call overwrites the stored
    /// level, so two calls before TurnUp leave the ducked level stored.
    /// </summary>
    public void TurnDownMusicDuringPrioritySfx()
    {
        musicMixer.GetFloat("Volume", out float maxOutPutVOlume);

        if (Mathf.Approximately(maxOutPutVOlume, masterMuteVolume))
        {
            previouseMusicVolume = maxOutPutVOlume;
            return;
        }

        if (Mathf.Approximately(maxOutPutVOlume, fullVolume))
        {
            previouseMusicVolume = maxOutPutVOlume;
            musicMixer.SetFloat("Volume", (halfVolume) - 4f);
            return;
        }

        float sliderValue = 0;
        previouseMusicVolume = maxOutPutVOlume;
        sliderValue = 20 + maxOutPutVOlume;
        musicMixer.SetFloat("Volume", muteSliderVolume + (sliderValue * 0.3f));
    }

    public void TurnUpMusicAfterPrioritySfx()
    {
        musicMixer.SetFloat("Volume", previouseMusicVolume);
    }

    /// <summary>
    /// Unity's overloaded null check is true here once this component has been destroyed.
    /// </summary>
    private void OnSceneLoad(Scene _scene, LoadSceneMode _loadMode)
    {
        if (this != null)
        {
            if (_scene.name == "mainMenuNewUI")
            {
                sceneLoaded = false;

                // Stopping all coroutines also ends voice playback, so the voice queue is cleared
                // with it. A non-empty queue with nothing playing it would block new alerts for
                // good.
                StopAllCoroutines();
                musicQueuePlayer?.UnregisterAll();
                aiAudioClips.Clear();
                alertsSounds.Stop();
                musicAudio.loop = true;
                menuWindAudio.Play();
                // A menu theme that is already playing is left alone, so returning to the menu
                // does not restart it.
                if (musicAudio.isPlaying)
                {
                    if (musicAudio.clip != mainManuTheme)
                    {
                        musicAudio.Stop();
                        additionalSounds.Stop();
                        PlayClip(musicAudio, mainManuTheme);
                    }
                }
                else
                    PlayClip(musicAudio, mainManuTheme);
            }

            else if (_scene.name == "new1")
            {
                StopAllCoroutines();
                aiAudioClips.Clear();
                alertsSounds.Stop();

                if (_am)
                {
                    // Start reapplies the mute state and levels for the new scene before StartGame
                    // registers the game music.
                    Start();
                    StartGame();

                    // StartGame removes itself from this event when it runs, so each subscription
                    // fires it only once.
                    DataManager.OnStartButtonClick += StartGame;

                    if (_scene.name == "Teren")
                    {
                        if (_scene.isLoaded)
                        {
                            StopMenuMusic();
                        }
                    }

                    // StartCoroutine runs PlayLoopedMusic up to its first wait, so the sceneLoaded
                    // check inside it has already used the earlier value by this point.
                    sceneLoaded = false;
                }
            }
        }
    }

    /// <summary>
    /// Fades out the menu wind, applies the saved levels unless master mute is on, then starts the
    /// default music through a new priority queue.
    /// </summary>
    private void StartGame()
    {
        StopMenuWind();

        DataManager.OnStartButtonClick -= StartGame;

        if (!Instance.MasterMute)
            Instance.UnMute();

        musicQueuePlayer = new MusicQueuePlayer();
        currentMusicQueuePusher = null;

        PlayPriorityMusic(musicAudio, musicClips, defaultMusicPlayer);
    }

    /// <summary>
    /// Does nothing while DataManager.isLoadData is set, for an index past the list's end, or when
    /// the clip is already playing. The source is disabled after one clip length.
    /// </summary>
    public void PlayClip(AudioSource _as, List<AudioClip> list, int clipID = 0, bool loop = false)
    {
        if (DataManager.isLoadData) return;

        if (clipID >= list.Count || list[clipID] == null) return;

        if (_as.clip == list[clipID] && _as.isPlaying) return;

        _as.enabled = true;
        _as.clip = list[clipID];
        _as.Play();
        _as.loop = loop;
        if (turnOffAudioCoroutine != null) StopCoroutine(turnOffAudioCoroutine);
        turnOffAudioCoroutine = StartCoroutine(TurnOffAudioSource(_as, list[clipID].length));
    }

    /// <summary>
    /// Restarts the clip even if it is already playing. A disable is scheduled only for sources
    /// that do not loop; for looping ones the handle is cleared.
    /// </summary>
    public void PlayClip(AudioSource _as, AudioClip clip)
    {
        if (DataManager.isLoadData) return;
        if (clip == null) return;
        _as.enabled = true;
        _as.clip = clip;
        _as.Play();
        if (turnOffAudioCoroutine != null) StopCoroutine(turnOffAudioCoroutine);
        turnOffAudioCoroutine = _as.loop ? null : StartCoroutine(TurnOffAudioSource(_as, clip.length));
    }

    /// <summary>
    /// Stops every coroutine on the manager, including voice playback, hence the queue clear. With
    /// time 0, ChangeClipAfter's own 2 s lead gives a switch 4 s before the end: a 60 s clip
    /// changes at 56 s.
    /// </summary>
    public void PlayClip(AudioSource _as, List<AudioClip> list, int clipID, int nextClipID, float time = 0.0f)
    {
        _as.enabled = true;
        StopAllCoroutines();
        aiAudioClips.Clear();
        PlayClipWithFade(_as, list, clipID);
        if (time == 0.0f)
            StartCoroutine(ChangeClipAfter(_as, list, nextClipID, list[clipID].length - 2.0f, false, false));
        else
            StartCoroutine(ChangeClipAfter(_as, list, nextClipID, time));
    }

    /// <summary>
    /// Uses scaled time, so while timeScale is 0 the source stays enabled.
    /// </summary>
    System.Collections.IEnumerator TurnOffAudioSource(AudioSource _as, float time)
    {
        yield return new WaitForSeconds(time);
        _as.enabled = false;
    }

    /// <summary>
    /// On a resumed radio track only the rest of the clip is waited for: a 180 s clip saved at 60 s
    /// switches after 120-2 = 118 s. FadeClip runs up to its first wait before this line. If the
    /// source volume is already 0.1 or lower, it has zeroed MusicSavedMoment by the time this line
    /// reads it.
    /// </summary>
    public void PlayClip(AudioSource _as, List<AudioClip> list, int clipID, int nextClipID, bool loop = false,
        bool bmusic = false)
    {
        PlayClipWithFade(_as, list, clipID);
        if (radioPlaying && CurrentActiveRadio != null)
            StartCoroutine(ChangeClipAfter(_as, list, nextClipID, list[clipID].length - CurrentActiveRadio.MusicSavedMoment,
                loop, bmusic));
        else
            StartCoroutine(ChangeClipAfter(_as, list, nextClipID, list[clipID].length, loop, bmusic));
    }

    /// <summary>
    /// Plays one clip with a short fade, then hands over to nextListToPlay from index 0 as looping
    /// background music.
    /// </summary>
    public void PlayClip(AudioSource _as, List<AudioClip> list, int clipID, List<AudioClip> nextListToPlay,
        bool loop = false)
    {
        PlayClipWithFade(_as, list, clipID, 0.5f);
        background = false;
        StartCoroutine(ChangeClipAfter(_as, nextListToPlay, 0, list[clipID].length, loop, true));
    }

    /// <summary>
    /// Plays the clip without looping and stops it after time seconds of real time, whatever the
    /// clip's length.
    /// </summary>
    public void PlayClip(AudioSource _as, List<AudioClip> list, int clipID, float time)
    {
        PlayClip(_as, list, clipID, false);
        StartCoroutine(StopClipAfter(_as, time));
    }

    /// <summary>
    /// With the radio on, the fade rises back to the source's current volume and the saved radio
    /// moment is restored. Otherwise it rises to nearly full.
    /// </summary>
    public void PlayClipWithFade(AudioSource _as, List<AudioClip> list, int clipID, float fadeTime = 1.4f)
    {
        _as.enabled = true;
        canfade = true;
        if (radioPlaying)
            radioCorutine = StartCoroutine(FadeClip(_as, list, clipID, fadeTime, _as.volume));
        else
            radioCorutine = StartCoroutine(FadeClip(_as, list, clipID, fadeTime));
    }

    /// <summary>
    /// Each clip is dropped when it was last accepted less than 5 s of game time ago: accepted at
    /// t=10, again at 13 it is dropped, at 15.5 it plays and becomes the new mark. The mark moves
    /// even when isIgnoreAIClips then drops the clip.
    /// </summary>
    public void PlayAIClipOrTakeToQueue(AudioSource _as, AudioClip clip, float afterIgnoreTime = 0f)
    {
        if (!delayExceptions.Contains(alertsClips.IndexOf(clip)))
        {
            if (clipDelays.ContainsKey(clip))
            {
                if (Time.time - clipDelays[clip] > aiClipDelay)
                    clipDelays[clip] = Time.time;
                else
                    return;
            }
            else
                clipDelays.Add(clip, Time.time);
        }

        if (isIgnoreAIClips) return;

        // The clip that asks for the ignore window still plays; only later clips are dropped
        // during it.
        if (afterIgnoreTime > 0f)
            StartCoroutine(IgnoreAIClips(afterIgnoreTime));

        // An empty queue means nothing is speaking, so the clip starts now and is also queued
        // below as the head. Otherwise it waits its turn in PlayClipAfterEnd.
        if (aiAudioClips.Count < 1)
        {
            _as.clip = clip;
            _as.Play();
            GameEvents.Instance.CallOnVoiceNotification(clip);
            StartCoroutine(PlayClipAfterEnd(_as, clip.length));
        }

        if (!QueueContainsAudioClip(clip))
            aiAudioClips.Enqueue(clip);
    }

    /// <summary>
    /// Compares by length within 1 ms, channels, frequency, sample count and name rather than by
    /// reference. Two clip objects with the same data therefore count as one.
    /// </summary>
    private bool QueueContainsAudioClip(AudioClip clip)
    {
        foreach (var audioClip in aiAudioClips)
        {
            if (Mathf.Abs(clip.length - audioClip.length) < 0.001f &&
                clip.channels == audioClip.channels &&
                clip.frequency == audioClip.frequency &&
                clip.samples == audioClip.samples &&
                clip.name.Equals(audioClip.name))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Uses scaled time. When windows overlap, the first to end clears the flag for all.
    /// </summary>
    IEnumerator IgnoreAIClips(float time)
    {
        isIgnoreAIClips = true;
        yield return new WaitForSeconds(time);
        isIgnoreAIClips = false;
    }

    public void SetIgnoreAiClips(bool value)
    {
        isIgnoreAIClips = value;
    }

    /// <summary>
    /// Uses real time, so alerts go on while the game is paused. The loop keeps going while clips
    /// remain, including any added during playback.
    /// </summary>
    IEnumerator PlayClipAfterEnd(AudioSource _as, float time)
    {
        yield return new WaitForSecondsRealtime(time);
        aiAudioClips.Dequeue();
        while (aiAudioClips.Count > 0)
        {
            _as.clip = aiAudioClips.Peek();
            _as.Play();
            GameEvents.Instance.CallOnVoiceNotification(_as.clip);
            yield return new WaitForSecondsRealtime(aiAudioClips.Peek().length);
            aiAudioClips.Dequeue();
        }
    }

    /// <summary>
    /// No range check: an ID outside the list throws.
    /// </summary>
    public void PlayOneShoot(AudioSource _as, List<AudioClip> list, int ID)
    {
        _as.enabled = true;
        _as.PlayOneShot(list[ID]);
    }

    /// <summary>
    /// A registered pusher that does not end by time wins over the list unless the radio plays.
    /// Otherwise the list cycles through ChangeClipAfter, wrapping from the last index to 0: with 3
    /// clips, index 2 is followed by 0.
    /// </summary>
    public void PlayLoop(AudioSource _as, List<AudioClip> list, int clipID = 0)
    {
        if (radioPlaying)
            CurrentClipID = clipID;

        sceneLoaded = true;

        if (musicQueuePlayer.FindHighestPriorityMusic() != null &&
            !radioPlaying &&
            !musicQueuePlayer.FindHighestPriorityMusic().EndByTime)
        {
            StartCoroutine(PlayLoopedMusic(_as, musicQueuePlayer.FindHighestPriorityMusic()));
            return;
        }

        if (clipID + 1 < list.Count)
            PlayClip(_as, list, clipID, clipID + 1, true, true);
        else
            PlayClip(_as, list, clipID, 0, true, true);
    }

    /// <summary>
    /// The pusher's clip list is replaced even when registration fails.
    /// </summary>
    public void PlayPriorityMusic(AudioSource _as, List<AudioClip> list, IMusicQueuePusher musicQueuePusher)
    {
        if (radioPlaying) return;

        bool result = musicQueuePlayer.TryToRegister(musicQueuePusher);
        musicQueuePusher.Clips = list;

        if (!result) return;

        StartCoroutine(PlayLoopedMusic(_as, musicQueuePusher));
    }

    /// <summary>
    /// UnregisterMusic is hooked before the sceneLoaded check, so a pusher that quits here still
    /// unregisters when it reports it has finished.
    /// </summary>
    IEnumerator PlayLoopedMusic(AudioSource _as, IMusicQueuePusher musicQueuePusher)
    {
        musicQueuePusher.OnMusicFinished += UnregisterMusic;

        if (!sceneLoaded) yield break;

        // The delay is scaled time. The highest pusher is looked up only after it, since
        // registrations may change while waiting.
        yield return new WaitForSeconds(musicQueuePusher.TimeAfterToPlayMusic);

        IMusicQueuePusher highestMusicQueuePusher = musicQueuePlayer.FindHighestPriorityMusic();
        if (currentMusicQueuePusher == highestMusicQueuePusher) yield break;

        int id = highestMusicQueuePusher!.ClipID;

        if (id < highestMusicQueuePusher.Clips.Capacity)
        {
            currentMusicQueuePusher = highestMusicQueuePusher;
            PlayClipWithFade(_as, currentMusicQueuePusher.Clips, id);

            if (nextSong != null)
            {
                StopCoroutine(nextSong);
                nextSong = null;
            }

            // A timed pusher plays one clip and unregisters 1 s before its end, and
            // UnregisterMusic falls back to PlayLoop.
            if (currentMusicQueuePusher.EndByTime)
            {
                yield return new WaitForSecondsRealtime(currentMusicQueuePusher.Clips[id].length - 1f);
                UnregisterMusic(currentMusicQueuePusher);
                yield break;
            }

            nextSong = StartCoroutine(
                PlayNextSongAfterSeconds(highestMusicQueuePusher.Clips[id].length, _as,
                    highestMusicQueuePusher.Clips, highestMusicQueuePusher));
        }
        else
            PlayClip(_as, musicClips, 0, 0, false, true);
    }

    /// <summary>
    /// The pusher picks each next clip through ClipID. Each round waits the current clip's length
    /// minus 5 s, so a 120 s clip fades into the next at 115 s. It stops once the pusher reports
    /// EndByTime.
    /// </summary>
    public IEnumerator PlayNextSongAfterSeconds(float timeOfClip, AudioSource audioSource, List<AudioClip> list,
        IMusicQueuePusher musicQueuePusher)
    {
        while (true)
        {
            if (musicQueuePusher.EndByTime) yield break;

            yield return new WaitForSecondsRealtime(timeOfClip - 5);

            int id = musicQueuePusher.ClipID;
            PlayClipWithFade(audioSource, list, id);
            timeOfClip = list[id].length;
        }
    }

    /// <summary>
    /// Restarting PlayLoop at index 0 lets the next highest pusher, or the base music, take over.
    /// </summary>
    void UnregisterMusic(IMusicQueuePusher musicQueuePusher)
    {
        musicQueuePusher.OnMusicFinished -= UnregisterMusic;
        musicQueuePlayer.Unregister(musicQueuePusher);

        PlayLoop(musicAudio, musicClips, default);
    }

    /// <summary>
    /// Plays the list, then after time seconds of real time switches to backGroundLoop. A repeat
    /// call cancels the earlier timer, and clearing the current pusher lets priority music start
    /// again afterwards.
    /// </summary>
    public void PlayLoopForTime(AudioSource _as, List<AudioClip> list, int clipID = 0, float time = 0.0f)
    {
        if (radioPlaying) return;
        if (playBaseLoop != null)
            StopCoroutine(playBaseLoop);

        currentMusicQueuePusher = null;
        playBaseLoop = StartCoroutine(PlayBaseLoop(time));
        if (clipID + 1 < list.Count)
            PlayClip(_as, list, clipID, clipID + 1, false, true);
        else
            PlayClip(_as, list, clipID, 0, false, true);
    }

    IEnumerator PlayBaseLoop(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        PlayLoop(musicAudio, backGroundLoop);
    }

    /// <summary>
    /// Covers only the eight effect mixers; music is controlled through MasterMute and MusicMute.
    /// </summary>
    public void Mute()
    {
        Mute(buildingsMixer);
        Mute(envMixer);
        Mute(toolsMixer);
        Mute(alertsMixer);
        Mute(interfaceMixer);
        Mute(weatherMixer);
        Mute(vehicleMixer);
        Mute(playerMixer);
    }

    /// <summary>
    /// The level is saved before it is set to -80 dB. Saved the other way round, Save would skip
    /// the -80 and the old level would be lost.
    /// </summary>
    public void Mute(AudioMixer mixer)
    {
        mixer.GetFloat("Volume", out var maxOutPutVOlume);
        if (!Mathf.Approximately(maxOutPutVOlume, masterMuteVolume))
        {
            bool soundsmixer = ES2.Exists($"SettingsData?tag=soundManagerCultureInvariant");
            System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            DataManager.Instance.SaveFileManager.SetCulture(soundsmixer
                ? System.Globalization.CultureInfo.InvariantCulture
                : System.Globalization.CultureInfo.CurrentUICulture);

            Save(mixer);
            mixer.SetFloat("Volume", masterMuteVolume);
            DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
        }
    }

    /// <summary>
    /// Mutes each of the eight effect mixers except the one passed in.
    /// </summary>
    public void MuteWithout(AudioMixer mixer)
    {
        mixer.GetFloat("Volume", out var maxOutPutVOlume);
        foreach (var other in new[] { buildingsMixer, envMixer, toolsMixer, alertsMixer, interfaceMixer, weatherMixer, vehicleMixer, playerMixer })
            if (other != mixer)
                Mute(other);
    }

    /// <summary>
    /// Passing true clears MasterMute first, which restores the music and effect levels of the
    /// music mixer before the eight mixers are restored.
    /// </summary>
    public void UnMute(bool unmute = false)
    {
        if (unmute)
            MasterMute = false;

        if (!MasterMute)
        {
            UnMute(buildingsMixer);
            UnMute(envMixer);
            UnMute(toolsMixer);
            UnMute(alertsMixer);
            UnMute(interfaceMixer);
            UnMute(weatherMixer);
            UnMute(vehicleMixer);
            UnMute(playerMixer);
        }
    }

    /// <summary>
    /// Brings back the saved ES2 level. With none saved, Load returns the mixer's current level, so
    /// a muted mixer stays at -80 dB.
    /// </summary>
    public void UnMute(AudioMixer mixer)
    {
        if (MasterMute) return;

        bool soundsmixer = ES2.Exists($"SettingsData?tag=soundManagerCultureInvariant");
        System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
        DataManager.Instance.SaveFileManager.SetCulture(soundsmixer
            ? System.Globalization.CultureInfo.InvariantCulture
            : System.Globalization.CultureInfo.CurrentUICulture);

        mixer.SetFloat("Volume", Load(mixer));
        DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
    }

    public IEnumerator StopClipAfter(AudioSource _as, float time)
    {
        yield return new WaitForSecondsRealtime(time);
        _as.Stop();
    }

    /// <summary>
    /// Fires 2 s before the given time, in real time, so the next fade overlaps the end of the
    /// current clip.
    /// </summary>
    public IEnumerator ChangeClipAfter(AudioSource _as, List<AudioClip> list, int clipID, float time,
        bool loop = false, bool bgmusic = false)
    {
        yield return new WaitForSecondsRealtime(time - 2.0f);
        if (bgmusic)
        {
            _as.loop = false;
            background = true;
            PlayLoop(_as, list, clipID);
        }
        else if (loop)
            PlayLoop(_as, list, clipID);
        else
            PlayClipWithFade(_as, list, clipID);
    }

    /// <summary>
    /// Each step moves volume by fixedDeltaTime*2/time and waits at least one frame. With
    /// fixedDeltaTime 0.02 and time 1.4, that is about 0.029, roughly 32 steps from 1 down to 0.1,
    /// so the length depends on frame rate. When canfade is false it returns without changing the
    /// clip.
    /// </summary>
    public IEnumerator FadeClip(AudioSource _as, List<AudioClip> list, int clipID, float time)
    {
        if (canfade)
        {
            canfade = false;

            while (_as.volume > 0.1)
            {
                _as.volume -= Time.fixedDeltaTime * 2.0f / time;
                yield return new WaitForSecondsRealtime(0.001f);
            }

            _as.clip = list[clipID];
            _as.Play();

            while (_as.volume <= 0.97f)
            {
                _as.volume += Time.fixedDeltaTime * 2.0f / time;
                yield return new WaitForSecondsRealtime(0.001f);
            }

            canfade = true;
            radioCorutine = null;
        }
    }

    /// <summary>
    /// The saved radio moment is used once and then zeroed. The fade-in stops within 0.03 of
    /// targetVolume.
    /// </summary>
    public IEnumerator FadeClip(AudioSource _as, List<AudioClip> list, int clipID, float time, float targetVolume)
    {
        if (canfade)
        {
            canfade = false;

            while (_as.volume > 0.1)
            {
                _as.volume -= Time.fixedDeltaTime * 2.0f / time;
                yield return new WaitForSecondsRealtime(0.001f);
            }

            if (radioPlaying && CurrentActiveRadio != null)
            {
                _as.time = CurrentActiveRadio.MusicSavedMoment;
                CurrentActiveRadio.MusicSavedMoment = 0;
            }

            _as.clip = list[clipID];
            _as.Play();

            while (_as.volume <= targetVolume - 0.03f)
            {
                _as.volume += Time.fixedDeltaTime * 2.0f / time;
                yield return new WaitForSecondsRealtime(0.001f);
            }

            canfade = true;
            radioCorutine = null;
        }
    }

    /// <summary>
    /// Stored under the mixer's name joined to the parameter, so each mixer and parameter has its
    /// own ES2 entry.
    /// </summary>
    public void Save(AudioMixer mixer, string parameterID = "Volume")
    {
        mixer.GetFloat(parameterID, out var maxOutPutVOlume);
        if (!Mathf.Approximately(maxOutPutVOlume, masterMuteVolume))
        {
            MixerDataES2 ES2Data = new MixerDataES2(maxOutPutVOlume);
            ES2.Save(ES2Data, $"SettingsData?tag={mixer.name}{parameterID}");
        }
    }

    /// <summary>
    /// Only reads: it returns the stored level, or the mixer's current "Volume" when nothing is
    /// stored, and never sets the mixer.
    /// </summary>
    public float Load(AudioMixer mixer, string parameterID = "Volume")
    {
        if (ES2.Exists($"SettingsData?tag={mixer.name}{parameterID}"))
        {
            MixerDataES2 ES2Data = ES2.Load<MixerDataES2>($"SettingsData?tag={mixer.name}{parameterID}");
            return ES2Data.volume;
        }

        mixer.GetFloat("Volume", out var maxOutPutVOlume);

        return maxOutPutVOlume;
    }

    /// <summary>
    /// Sets the parameter and saves it at once, under the same culture rule used for loading.
    /// </summary>
    public void ChangeVolume(AudioMixer mixer, float volume, string parameterID = "Volume")
    {
        bool soundsmixer = ES2.Exists($"SettingsData?tag=soundManagerCultureInvariant");
        System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
        DataManager.Instance.SaveFileManager.SetCulture(soundsmixer
            ? System.Globalization.CultureInfo.InvariantCulture
            : System.Globalization.CultureInfo.CurrentUICulture);

        mixer.SetFloat(parameterID, volume);
        Save(mixer, parameterID);
        DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
    }

    public void Save()
    {
        Save(musicMixer);
        Save(musicMixer, "volumeSfx");
        Save(buildingsMixer);
        Save(envMixer);
        Save(toolsMixer);
        Save(alertsMixer);
        Save(interfaceMixer);
        Save(weatherMixer);
        Save(vehicleMixer);
        Save(playerMixer);
    }

    /// <summary>
    /// The per-mixer loads return values that are not used here;
    /// SetVolumeFromOptionsDuringGameStart applies the music and effect levels. On the first run
    /// without the flag, every level is saved again under the invariant culture and the flag is
    /// written, so later reads use that culture.
    /// </summary>
    public void Load()
    {
        bool soundsmixer = ES2.Exists($"SettingsData?tag=soundManagerCultureInvariant");
        System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
        DataManager.Instance.SaveFileManager.SetCulture(soundsmixer
            ? System.Globalization.CultureInfo.InvariantCulture
            : System.Globalization.CultureInfo.CurrentUICulture);

        Load(musicMixer);
        Load(musicMixer, "volumeSfx");
        Load(buildingsMixer);
        Load(envMixer);
        Load(toolsMixer);
        Load(alertsMixer);
        Load(interfaceMixer);
        Load(weatherMixer);
        Load(vehicleMixer);
        Load(playerMixer);
        SetVolumeFromOptionsDuringGameStart();

        if (!soundsmixer)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Save();
            ES2.Save(true, $"SettingsData?tag=soundManagerCultureInvariant");
        }

        DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
    }

    /// <summary>
    /// A muted channel goes through the setter with 0, which keeps it at -80 dB and its mute flag
    /// true.
    /// </summary>
    private void SetVolumeFromOptionsDuringGameStart()
    {
        if (MusicMute)
            MusicVolume = 0f;
        else
            MusicVolume = (Load(musicMixer) + LowerMusicLimit) / HigherMusicLimit;

        if (SfxMute)
            SFXVolume = 0f;
        else
            SFXVolume = (Load(musicMixer, "volumeSfx") + 30f) / 40f;
    }

    public void PlayAudioInContextMenu()
    {
        musicAudio.clip = mainManuTheme;
        musicAudio.Play();
    }

    public void PlayAudioInCredits()
    {
        musicAudio.clip = creditsTheme;
        musicAudio.Play();
    }

    public void StopMenuMusic()
    {
        StartCoroutine(StopMenuTheme());
    }

    public void StopMenuWind()
    {
        StartCoroutine(StopMenuWindSound());
    }

    public void StartMenuWind()
    {
        menuWindAudio.Play();
    }

    /// <summary>
    /// With both limits at 40: 1 gives 0 dB, 0.5 gives -20 dB, and exactly 0 gives -80 dB with
    /// MusicMute set. The level is written to _am and saved.
    /// </summary>
    public float MusicVolume
    {
        get => musicVolume;
        set
        {
            musicVolume = value;

            float volumeMusic;
            if (Mathf.Approximately(musicVolume, 0f))
            {
                volumeMusic = masterMuteVolume;
                MusicMute = true;
            }
            else
            {
                volumeMusic = HigherMusicLimit * musicVolume - LowerMusicLimit;
                MusicMute = false;
            }

            ChangeVolume(_am, volumeMusic);
        }
    }

    /// <summary>
    /// The getter reports 0 while muted, whatever sfx holds. The setter maps s to 40*s-30 dB: 0.25
    /// gives -20 dB, 1 gives +10 dB, and 0 mutes.
    /// </summary>
    public float SFXVolume
    {
        get
        {
            if (SfxMute)
                return 0f;

            return sfx;
        }
        set
        {
            sfx = value;

            float volumeSfx;
            if (Mathf.Approximately(sfx, 0f))
            {
                volumeSfx = masterMuteVolume;
                SfxMute = true;
            }
            else
            {
                volumeSfx = 40f * sfx - 30f;
                SfxMute = false;
            }

            ChangeVolume(_am, volumeSfx, "volumeSfx");
        }
    }

    /// <summary>
    /// Passing false resumes the sources that were playing and restores the mixers' saved levels.
    /// </summary>
    public void MuteSourcesForPause(bool mute)
    {
        Pause(sourcesToStopWhenPaused, mute);
        Mute(mixersToStopWhenPaused, mute);
    }

    /// <summary>
    /// Records each source's playing state at its first pause only. A second pause would see
    /// isPlaying false, so it does not overwrite the entry; the map is cleared on resume.
    /// </summary>
    Dictionary<AudioSource, bool> wasPlayingBefore = new Dictionary<AudioSource, bool>();
    
    public void Pause(List<AudioSource> sources, bool stop)
    {
        if (stop)
        {
            foreach (var source in sources)
            {
                if (!wasPlayingBefore.ContainsKey(source))
                {
                    wasPlayingBefore.Add(source, source.isPlaying);
                }
                source.Pause();
            }
            
            return;
        }
        
        foreach (var source in sources)
        {
            if(wasPlayingBefore.TryGetValue(source , out bool playing))
            {
                if(playing)
                    source.Play();
            }
        }
        wasPlayingBefore.Clear();
    }

    /// <summary>
    /// UnMute does nothing while master mute is on, so those mixers stay silent until it is
    /// cleared.
    /// </summary>
    public void Mute(List<AudioMixer> sources, bool mute)
    {
        if (mute)
        {
            foreach (var source in sources)
            {
                Mute(source);
            }
        }
        else
        {
            foreach (var source in sources)
            {
                UnMute(source);
            }
        }
    }

    /// <summary>
    /// Volume drops by SFXVolume*2 per real second: at SFXVolume 0.5 the wind fades from 1 to 0 in
    /// about 1 s. It is then stopped and reset to 1 for the next StartMenuWind.
    /// </summary>
    IEnumerator StopMenuWindSound()
    {
        while (menuWindAudio.volume > 0)
        {
            menuWindAudio.volume -= SFXVolume * Time.unscaledDeltaTime * 2;
            yield return null;
        }

        menuWindAudio.Stop();
        menuWindAudio.volume = 1;
    }

    /// <summary>
    /// Same fade as the wind, paced by MusicVolume; the volume is reset to 1 for the next theme.
    /// </summary>
    IEnumerator StopMenuTheme()
    {
        while (musicAudio.volume > 0)
        {
            musicAudio.volume -= MusicVolume * Time.unscaledDeltaTime * 2;
            yield return null;
        }

        musicAudio.Stop();
        musicAudio.volume = 1;
    }

    /// <summary>
    /// Needs at least two entries in backGroundLoop, and restarts the clip even if it is already
    /// playing.
    /// </summary>
    public void ChangeMusicOnQuckLoad()
    {
        PlayClip(musicAudio, backGroundLoop[1]);
    }

    /// <summary>
    /// Sets the weather mixer to -10 dB or 0 dB without saving. A later UnMute of that mixer brings
    /// back its stored ES2 level instead.
    /// </summary>
    public void HalfmutesoundInside(bool mute)
    {
        if (mute)
        {
            weatherMixer.SetFloat("Volume", halfVolume);
        }
        else
        {
            weatherMixer.SetFloat("Volume", fullVolume);
        }
    }

    /// <summary>Positions in interfaceClips, as the scene lists them.</summary>
    public enum Sounds
    {
        OpenPopup
    }

    /// <summary>Positions in envClips, as the scene lists them.</summary>
    public enum EnvClipName
    {
        /// <summary>
        /// Values are list positions, so adding a member here shifts every later index unless
        /// envClips is reordered to match.
        /// </summary>
        SPACESHIP_FIRE_OPENING,
        SPACESHIP_WIND,
        SPACESHIP_SMASHING_GROUND_0
    }

    /// <summary>Positions in envClips of the environment effects.</summary>
    public enum type_env_sfx
    {
        ITEM_RECYCLE_IN
    }
}
