/*
 * Plays the player's vital sounds and the low-health alert. Start picks the breathing clip from
 * the saved profile, records the base audio volumes and subscribes to health, stamina and jump
 * events. Drops in health or stamina start heartbeat and breathing coroutines. These replay their
 * clip, louder the lower the vital, while stamina stays low, then restore the base volume.
 * isHeartBeatPlaying and isBreatchPlaying keep at most one heartbeat and one breathing coroutine
 * running, and a jump adds a breath only when none is playing.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;
using UltimateSurvival;
using UnityEngine.SceneManagement;
using Evlemex.OccupyMars.Utils.Keys;

public class PlayerNoises : MonoBehaviour
{
    /// <summary>
    /// Thresholds below which the vital sounds start. They are readonly, so Unity does not
    /// serialize them and they stay at 50. CalculateVolume divides by them.
    /// </summary>
    public readonly float staminaLevelToPlayHeartBeat = 50;
    public readonly float hpLevelToPlayHeartBeat = 50;
    public readonly float staminaLevelToPlayBreatching = 50;
    public readonly float hpLevelToPlayBreatching = 50;
    private int heartBeatClipID = 1;
    private PlayerEventHandler m_Player;

    /// <summary>
    /// Health at or below this shows the alert once per drop.
    /// </summary>
    public float hpLvlToInvokeWarning = 10;

    /// <summary>
    /// Looked up lazily on this object, then on its parents, and cached after the first hit.
    /// </summary>
    private PlayerEventHandler Player
    {
        get
        {
            if (!m_Player)
                m_Player = GetComponent<PlayerEventHandler>();

            if (!m_Player)
            {
                m_Player = GetComponentInParent<PlayerEventHandler>();
            }

            return m_Player;
        }
    }
    [SerializeField] private AudioSource playerVitalsAudiioSource;
    [SerializeField] private AudioSource _as;
    public bool isHeartBeatPlaying;
    public bool isBreatchPlaying;

    private float startingPlayerVolume;
    private float startingPlayerVitalsVolume;
    private int breathingClipID;

    private float volume;
    private bool isHpWarningWasShown;

    /// <summary>
    /// ES2 keys for the saved profile and its format version. LoadPlayerNoises reads the version to
    /// pick the matching profile type.
    /// </summary>
    private const string PROFILE_SAVE_TAG = "playerProfile?tag=playerProfile";
    private const string PROFILE_VERSION_SAVE_TAG = "playerProfile?tag=playerProfileVersion";
    #region Unity events

    private void Start()
    {
        // The clip choice and base volumes are set before the listeners are added, since the
        // coroutines those listeners start use both.
        LoadPlayerNoises();
        SetAudioSourceStartingVolume();

        Player.Health.AddChangeListener(RunHpWarining);
        Player.Health.AddChangeListener(PlayPlayerHpNoises);
        Player.Stamina.AddChangeListener(PLayPLayerStaminaNoises);
        Player.Jump.AddStopListener(PlayBreathAfterJump);
    }

    private void LoadPlayerNoises()
    {
        // A version above 8 reads the V9 layout and 8 or below reads the V8 one. With no version
        // key, the V7 layout is assumed.
        if (ES2.Exists(PROFILE_VERSION_SAVE_TAG))
        {
            int profileVersionName = ES2.Load<int>(PROFILE_VERSION_SAVE_TAG);
            if (profileVersionName > 8)
            {
                Load_V9();
            }
            else
            {
                Load_V8();
            }
        }
        else
        {
            Load_V7();
        }
    }

    /// <summary>
    /// The three loaders differ only in the profile type deserialized from the same key.
    /// </summary>
    private void Load_V7()
    {
        bool keyExists = ES2.Exists(PROFILE_SAVE_TAG);
        if (keyExists)
        {
            PlayerProfile.PlayerProfileDataES2_V7 profData = ES2.Load<PlayerProfile.PlayerProfileDataES2_V7>(PROFILE_SAVE_TAG);
            if (profData.playerAvatarSex == PlayerProfile.PlayerAvatarSex.Male)
            {
                breathingClipID = 11; // male breath clip id
            }
            else
            {
                breathingClipID = 3; // female breath clip id
            }
        }
        else
        {
            breathingClipID = 11; // male breath clip id
        }
    }

    private void Load_V8()
    {
        bool keyExists = ES2.Exists(PROFILE_SAVE_TAG);
        if (keyExists)
        {
            PlayerProfile.PlayerProfileDataES2_V8 profData = ES2.Load<PlayerProfile.PlayerProfileDataES2_V8>(PROFILE_SAVE_TAG);
            if (profData.playerAvatarSex == PlayerProfile.PlayerAvatarSex.Male)
            {
                breathingClipID = 11; // male breath clip id
            }
            else
            {
                breathingClipID = 3; // female breath clip id
            }
        }
        else
        {
            breathingClipID = 11; // male breath clip id
        }
    }

    private void Load_V9()
    {
        bool keyExists = ES2.Exists(PROFILE_SAVE_TAG);
        if (keyExists)
        {
            PlayerProfile.PlayerProfileDataES2_V9 profData = ES2.Load<PlayerProfile.PlayerProfileDataES2_V9>(PROFILE_SAVE_TAG);
            if (profData.playerAvatarSex == PlayerProfile.PlayerAvatarSex.Male)
            {
                breathingClipID = 11; // male breath clip id
            }
            else
            {
                breathingClipID = 3; // female breath clip id
            }
        }
        else
        {
            breathingClipID = 11; // male breath clip id
        }
    }

    private void OnDestroy()
    {
        Player.Health.RemoveChangeListener(RunHpWarining);
        Player.Health.RemoveChangeListener(PlayPlayerHpNoises);
        Player.Stamina.RemoveChangeListener(PLayPLayerStaminaNoises);
    }

    #endregion

    /// <summary>
    /// Latches isHpWarningWasShown so the alert fires once per drop. Health going from 12 to 9
    /// shows it, 8 does nothing, 11 re-arms it, and 7 shows it again.
    /// </summary>
    private void RunHpWarining()
    {
        if (Player.Health.Get() <= hpLvlToInvokeWarning &&
            isHpWarningWasShown == false)
        {
            MonoSingleton<NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.BadPhysicalCondition),
                Values.NotificationValue.HIGH_PRIORITY, true, 
                Color.red,
                InfoPanelManager.MType.Alert);

            MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds,
                                                                 MonoSingleton<SoundManager>.Instance.alertsClips[18]);

            isHpWarningWasShown = true;
        }
        else if (Player.Health.Get() > hpLvlToInvokeWarning && 
                 isHpWarningWasShown == true)
        {
            isHpWarningWasShown = false;
        }
    }

    /// <summary>
    /// Health starts the sounds, but their coroutines repeat only while stamina is below 50. At
    /// full stamina, a health drop gives one play of each clip.
    /// </summary>
    private void PlayPlayerHpNoises()
    {
        if (!isHeartBeatPlaying && Player.Health.Get() < hpLevelToPlayHeartBeat)
        {
            StartCoroutine(HeartBeatAudio());
        }

        if (!isBreatchPlaying && Player.Health.Get() < hpLevelToPlayBreatching)
        {
            StartCoroutine(BreathingAudio());
        }
    }

    private void PLayPLayerStaminaNoises()
    {
        if (!isHeartBeatPlaying && Player.Stamina.Get() < staminaLevelToPlayHeartBeat)
        {
            StartCoroutine(HeartBeatAudio());
        }

        if (!isBreatchPlaying && Player.Stamina.Get() < staminaLevelToPlayBreatching)
        {
            StartCoroutine(BreathingAudio());
        }
    }

    /// <summary>
    /// Base volumes that the coroutines restore when they finish.
    /// </summary>
    private void SetAudioSourceStartingVolume()
    {
        startingPlayerVitalsVolume = playerVitalsAudiioSource.volume;
        startingPlayerVolume = MonoSingleton<SoundManager>.Instance.playerSounds.volume;
    }

    private void PlayBreathAfterJump()
    {
        if (!isBreatchPlaying)
        {
            StartCoroutine(BreathingAfterJump());
        }
    }

    #region COR's

    private IEnumerator HeartBeatAudio()
    {
        isHeartBeatPlaying = true;

        // playerSounds is a shared SoundManager source, so other player clips played during the
        // heartbeat use this volume too.
        MonoSingleton<SoundManager>.Instance.playerSounds.volume = CalculateVolume(startingPlayerVolume, staminaLevelToPlayHeartBeat, hpLevelToPlayHeartBeat);

        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.playerSounds, MonoSingleton<SoundManager>.Instance.playerClips, heartBeatClipID);

        yield return new WaitForSeconds(MonoSingleton<SoundManager>.Instance.playerClips[heartBeatClipID].length);

        // Volume is recomputed before each replay so it follows the current vitals.
        while (Player.Stamina.Get() < staminaLevelToPlayHeartBeat)
        {
            MonoSingleton<SoundManager>.Instance.playerSounds.volume = CalculateVolume(startingPlayerVolume, staminaLevelToPlayHeartBeat, hpLevelToPlayHeartBeat);

            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.playerSounds, MonoSingleton<SoundManager>.Instance.playerClips, heartBeatClipID);

            yield return new WaitForSeconds(MonoSingleton<SoundManager>.Instance.playerClips[heartBeatClipID].length);

        }

        MonoSingleton<SoundManager>.Instance.playerSounds.volume = startingPlayerVolume;

        isHeartBeatPlaying = false;

        yield break;
    }

    private IEnumerator BreathingAudio()
    {
        isBreatchPlaying = true;

        playerVitalsAudiioSource.volume = CalculateVolume(startingPlayerVitalsVolume, staminaLevelToPlayBreatching, hpLevelToPlayBreatching);

        MonoSingleton<SoundManager>.Instance.PlayClip(playerVitalsAudiioSource, MonoSingleton<SoundManager>.Instance.playerClips, breathingClipID);

        yield return new WaitForSeconds(MonoSingleton<SoundManager>.Instance.playerClips[breathingClipID].length);

        // Repeats while stamina stays below 50, the same test as the heartbeat loop.
        while (Player.Stamina.Get() < staminaLevelToPlayHeartBeat)
        {
            playerVitalsAudiioSource.volume = CalculateVolume(startingPlayerVitalsVolume, staminaLevelToPlayBreatching, hpLevelToPlayBreatching);

            MonoSingleton<SoundManager>.Instance.PlayClip(playerVitalsAudiioSource, MonoSingleton<SoundManager>.Instance.playerClips, breathingClipID);

            yield return new WaitForSeconds(MonoSingleton<SoundManager>.Instance.playerClips[breathingClipID].length);
        }

        playerVitalsAudiioSource.volume = startingPlayerVitalsVolume;

        isBreatchPlaying = false;

        yield break;
    }

    /// <summary>
    /// A single breath at 0.2 above the base volume. It sets isBreatchPlaying, so vital breathing
    /// cannot start until this clip ends.
    /// </summary>
    private IEnumerator BreathingAfterJump()
    {
        isBreatchPlaying = true;

        playerVitalsAudiioSource.volume = startingPlayerVitalsVolume + 0.2f;

        MonoSingleton<SoundManager>.Instance.PlayClip(playerVitalsAudiioSource, MonoSingleton<SoundManager>.Instance.playerClips, breathingClipID);

        yield return new WaitForSeconds(MonoSingleton<SoundManager>.Instance.playerClips[breathingClipID].length);

        playerVitalsAudiioSource.volume = startingPlayerVitalsVolume;
        isBreatchPlaying = false;

        yield break;
    }

    /// <summary>
    /// Takes the larger of the stamina-based and health-based loudness and adds 0.3. Example: with
    /// base 0.5, stamina 25, health 40 and thresholds of 50, stamina gives 0.5*0.5 = 0.25 and
    /// health gives 0.5*0.2 = 0.1, so the result is 0.55. A vital above its threshold gives a
    /// negative term, so the other term wins.
    /// </summary>
    private float CalculateVolume(float startingVolume, float staminaLevelToPlay, float hpLevelToPlay)
    {
        volume = startingVolume * (1 - (Player.Stamina.Get() / staminaLevelToPlay));
        if (startingVolume * (1 - (Player.Health.Get() / hpLevelToPlay)) > volume)
        {
            volume = startingVolume * (1 - (Player.Health.Get() / hpLevelToPlay));
        }
        return volume += 0.3f;
    }
    #endregion
}
