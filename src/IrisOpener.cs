/*
 * Runs an airlock door that the player opens by pulling a lever or by standing in its trigger. It
 * checks power and the pressure and volume of the two rooms, then either holds the door while it
 * decompresses or opens it with air, explosion or push effects. It also switches room interiors
 * when the door closes and saves the auto-open setting. The doors coordinate through shared
 * singleton fields: GameController.doorAnimation is the door last opened, doorForceOpen is the
 * door whose lever sequence is running, doorDecompression is the door that is equalising, and
 * GameControllerSecond.airlockTrigger is the trigger the player is in. A lever pull goes
 * forceOpenClose, Open, forceOpenEnumerator, then a lever coroutine, then openMainMethod; trigger
 * contact goes tryOpenDoor, tryOpenDoorMain, openMainMethod, openMainMethodSub.
 */
using System.Collections;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.ES2PersistentData;
using Evlemex.OccupyMars.Explosions;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvivalMod;

public class IrisOpener : AirlockBase, IIrisOpener
{
    /// <summary>
    /// When true, OnTriggerStay calls tryOpenDoor on every physics step while the player is inside.
    /// A value of false is stored under a per-building key, and true removes that key, so a missing
    /// key means the default of true.
    /// </summary>
    public bool automaticOpen = true;

    /// <summary>
    /// Full-path hash of the "Base Layer.Closed" state, set in Awake. It is static, so one door
    /// compares it against other doors' animators.
    /// </summary>
    public static int closeHash;
    public ParticleSystem airParticle;
    public ParticleSystem airParticleSmall;
    public AudioSource _as;
    public ExplosionEffect explosion;
    public TextMeshProUGUI[] pressureOutRoomText;
    public TextMeshProUGUI[] pressureInRoomText;
    public TextMeshProUGUI[] powerSupplyText;
    public Transform room0Lever;
    public Transform room1Lever;
    public GameObject canvasRoom0;
    public GameObject canvasRoom1;
    public GameObject spriteRoom0;
    public GameObject spriteRoom1;
    /// <summary>
    /// Target for the player's left hand during the lever animation. Code that reads it falls back
    /// to this door's transform when it is null.
    /// </summary>
    [SerializeField] private Transform lHandAim;
    /// <summary>
    /// Seconds WaitForAnimationEnd waits before it reads the current state length.
    /// </summary>
    float waitingForAnimation = 0.5f;
    /// <summary>
    /// Set by energyChange. While it is true, tryOpenDoorMain will not open the door.
    /// </summary>
    public bool noEnergy;
    public bool occlusionPortal;
    public OccPortalToogleDelayer occPortal;

    public bool isLocked;
    [SerializeField] private GameObject[] defaultPanels;
    [SerializeField] private GameObject[] warningEquipHelmetPanels;
    [SerializeField] private GameObject[] lockedPanels;

    /// <summary>
    /// Player side found by chceckPlayerinOrOutRoom. Several methods write it, and movePlayerCor
    /// reads it later to pick the push direction.
    /// </summary>
    GameControllerSecond.PlayerState direction;

    /// <summary>
    /// Manual lever entry point. It does nothing while an opening animation plays, while any door
    /// holds the force-open slot, while a tool is equipped, or unless this door sits in the Closed
    /// state with Open cleared. Only when all of these checks pass does the lever sequence start.
    /// </summary>
    public virtual void forceOpenClose(Transform lHand = null)
    {
        if (PlayerAnimatorController.Instance.IsOpeningAnimationActive)
            return;

        if ((MonoSingleton<GameController>.Instance.doorForceOpen != null) || (FPManager.Instance.IsToolEquipped) ||
            ((this.AirlockAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash != closeHash) || (this.AirlockAnimator.GetBool("Open"))))
        {
            return;
        }

        // A player out of reach is first walked to the hand target (lHand, else lHandAim, else the
        // door), and Open runs in the mover's callback.
        if (!IsPlayerInRadius(GameController.LocalPlayer))
        {
            GameController.PlayerForceMover.ForceMoveTo((lHand != null ? lHand : (lHandAim != null ? lHandAim : transform)).position, () =>
            {
                this.Open(lHand);
            }, 0.8f);
        }
        else
        {
            this.Open(lHand);
        }

    }

    /// <summary>
    /// Claims the shared force-open slot. This blocks forceOpenClose on every door, and tryOpenDoor
    /// sounds a refusal, until a lever coroutine clears the slot again.
    /// </summary>
    private void Open(Transform lHand)
    {
        if (lHand != null)
        {
            lHandAim = lHand;
        }
        MonoSingleton<GameController>.Instance.doorForceOpen = this;
        forceOpenEnumerator();
    }

    public void forceOpenEnumerator()
    {
        // The loop body always returns, so it runs at most once. If the tracked door is still
        // open, it is closed and this call ends without starting the lever animation, freeing the
        // force-open slot.
        while (MonoSingleton<GameController>.Instance.doorAnimation != null && (MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash != closeHash && MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetBool("Open")))
        {
            closeAnother();
            MonoSingleton<GameController>.Instance.doorForceOpen = null;
            return;
        }

        // A blocked lever still plays the hand animation and registers this door, so the player
        // visibly tries the lever. PlayLeverAnimation then picks the blocked variant.
        if (IsLeverBlocked())
        {
            StartCoroutine(DoorIsLocked());
            PlayerAnimatorController.Instance.TriggerLeverOpenAnimation((lHandAim != null) ? lHandAim : transform);
            PlayerAnimatorController.Instance.IrisOpeners.Add(this);
        }
        else if (GameController.LocalPlayer.Crouch.Active)
        {
            GameController.LocalPlayer.Crouch.ForceStop();
            GameControllerSecond.RewiredInput.setDefaultInput();
            ExecuteAfter.Delay(2, () =>
            {
                PlayerAnimatorController.Instance.TriggerLeverOpenAnimation((lHandAim != null) ? lHandAim : transform);
                PlayerAnimatorController.Instance.IrisOpeners.Add(this);
            });
        }
        else
        {
            PlayerAnimatorController.Instance.TriggerLeverOpenAnimation((lHandAim != null) ? lHandAim : transform);
            PlayerAnimatorController.Instance.IrisOpeners.Add(this);
        }
    }

    /// <summary>
    /// Plays an interface clip half a second after a refused attempt.
    /// </summary>
    IEnumerator DoorIsLocked()
    {
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.interfaceClips, 10, false);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this reads isLocked || (isEndDoor &amp;&amp; no
    /// helmet). An unlocked end door blocks only a player without a helmet.
    /// </summary>
    private bool IsLeverBlocked()
    {
        return isLocked || isEndDoor && !MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet;
    }

    /// <summary>
    /// Checks the same blocking rule again when the lever animation runs, so a lock change after
    /// the lever is grabbed still takes effect here.
    /// </summary>
    public void PlayLeverAnimation()
    {
        if (IsLeverBlocked())
        {
            StartCoroutine(LeverBlockedAnimationCoroutine());
        }
        else
        {
            StartCoroutine(LeverAnimationCoroutine());
        }
    }

    // Ta metoda wykonuje animację blokady drzwi i tworzy efekt wizualny z dźwignią
    IEnumerator LeverBlockedAnimationCoroutine()
    {
        // Swings both levers 50 degrees and back without opening the door. timer*1.11 maps timer's
        // range of 0 to 0.9 onto a Lerp fraction of about 0 to 1.
        float timer = 0;
        // Inicjalizacja rotacji dźwigni w pomieszczeniu 0
        Quaternion room0LeverStartRotation = Quaternion.Euler(room0Lever.localEulerAngles);
        Quaternion room0LeverEndRotation = Quaternion.Euler(new Vector3(room0Lever.localEulerAngles.x - 50, room0Lever.localEulerAngles.y, room0Lever.localEulerAngles.z));

        // Inicjalizacja rotacji dźwigni w pomieszczeniu 1
        Quaternion room1LeverStartRotation = Quaternion.Euler(room1Lever.localEulerAngles);
        Quaternion room1LeverEndRotation = Quaternion.Euler(new Vector3(room1Lever.localEulerAngles.x - 50, room1Lever.localEulerAngles.y, room1Lever.localEulerAngles.z));

        while (timer < 0.9f)
        {
            // Obliczanie procentu wykonanej rotacji dla dźwigni w pomieszczeniu 0
            float room0LeverCompletedRotationPercent = timer * 1.11f;

            // Płynna rotacja dźwigni w pomieszczeniu 0
            room0Lever.localRotation = Quaternion.Lerp(room0LeverStartRotation, room0LeverEndRotation, room0LeverCompletedRotationPercent);

            // Obliczanie procentu wykonanej rotacji dla dźwigni w pomieszczeniu 1
            float room1LeverCompletedRotationPercent = timer * 1.11f;

            // Płynna rotacja dźwigni w pomieszczeniu 1
            room1Lever.localRotation = Quaternion.Lerp(room1LeverStartRotation, room1LeverEndRotation, room1LeverCompletedRotationPercent);


            // Steps of 0.1 give about nine frames each way. WaitForSeconds(0.01f) resumes no
            // sooner than the next frame, so the speed depends on frame rate.
            timer += 0.1f;
            yield return new WaitForSeconds(0.01f);
        }

        // The hand is released before the return swing, so the player lets go while the lever
        // springs back.
        PlayerAnimatorController.Instance.SetLHandTransform(null);
        while (timer > 0f)
        {
            // Obliczanie procentu wykonanej rotacji dla dźwigni w pomieszczeniu 0
            float room0LeverCompletedRotationPercent = timer * 1.11f;

            // Płynna rotacja dźwigni w pomieszczeniu 0
            room0Lever.localRotation = Quaternion.Lerp(room0LeverStartRotation, room0LeverEndRotation, room0LeverCompletedRotationPercent);

            // Obliczanie procentu wykonanej rotacji dla dźwigni w pomieszczeniu 1
            float room1LeverCompletedRotationPercent = timer * 1.11f;

            // Płynna rotacja dźwigni w pomieszczeniu 1
            room1Lever.localRotation = Quaternion.Lerp(room1LeverStartRotation, room1LeverEndRotation, room1LeverCompletedRotationPercent);

            timer -= 0.1f;
            yield return new WaitForSeconds(0.01f);
        }
        // Frees the force-open slot, which lets any door start a new lever sequence.
        MonoSingleton<GameController>.Instance.doorForceOpen = null;
    }

    // Ta metoda wykonuje animację dźwigni i tworzy efekt wizualny z otwieraniem drzwi
    IEnumerator LeverAnimationCoroutine()
    {
        // Full 175-degree lever pull that actually opens the door. Steps of 0.04 give about 23
        // frames for the forward swing.
        float timer = 0;
        // Inicjalizacja rotacji dźwigni w pomieszczeniu 0
        Quaternion room0LeverStartRotation = Quaternion.Euler(room0Lever.localEulerAngles);
        Quaternion room0LeverEndRotation = Quaternion.Euler(new Vector3(room0Lever.localEulerAngles.x - 175f, room0Lever.localEulerAngles.y, room0Lever.localEulerAngles.z));

        // Inicjalizacja rotacji dźwigni w pomieszczeniu 1
        Quaternion room1LeverStartRotation = Quaternion.Euler(room1Lever.localEulerAngles);
        Quaternion room1LeverEndRotation = Quaternion.Euler(new Vector3(room1Lever.localEulerAngles.x - 175f, room1Lever.localEulerAngles.y, room1Lever.localEulerAngles.z));

        while (timer < 0.9f)
        {
            // Obliczanie procentu wykonanej rotacji dla dźwigni w pomieszczeniu 0
            float room0LeverCompletedRotationPercent = timer * 1.11f;

            // Płynna rotacja dźwigni w pomieszczeniu 0
            room0Lever.localRotation = Quaternion.Lerp(room0LeverStartRotation, room0LeverEndRotation, room0LeverCompletedRotationPercent);

            // Obliczanie procentu wykonanej rotacji dla dźwigni w pomieszczeniu 1
            float room1LeverCompletedRotationPercent = timer * 1.11f;

            // Płynna rotacja dźwigni w pomieszczeniu 1
            room1Lever.localRotation = Quaternion.Lerp(room1LeverStartRotation, room1LeverEndRotation, room1LeverCompletedRotationPercent);


            timer += 0.04f;
            yield return new WaitForSeconds(0.01f);
        }

        // A door that is still equalising stops decompressing. openMainMethod is then called
        // directly and skips tryOpenDoor's pressure wait, so a forced opening across a large
        // pressure difference goes into openMainMethodSub's explosion branch.
        if (MonoSingleton<GameController>.Instance.doorDecompression != null)
        {
            MonoSingleton<GameController>.Instance.doorDecompression.stopDecompress();
        }

        openMainMethod();
        PlayerAnimatorController.Instance.SetLHandTransform(null);

        // The lever stays pulled for 4 seconds while the door is open.
        yield return new WaitForSeconds(4);

        // The return swing uses timer itself as the Lerp fraction, without the 1.11 factor.
        while (timer > 0)
        {
            // Płynna rotacja dźwigni w pomieszczeniu 0
            room0Lever.localRotation = Quaternion.Lerp(room0LeverStartRotation, room0LeverEndRotation, timer);

            // Płynna rotacja dźwigni w pomieszczeniu 1
            room1Lever.localRotation = Quaternion.Lerp(room1LeverStartRotation, room1LeverEndRotation, timer);

            timer -= 0.04f;
            yield return new WaitForSeconds(0.01f);
        }

        // The slot is cleared only after the full return swing, so the same door cannot be pulled
        // again before then.
        MonoSingleton<GameController>.Instance.doorForceOpen = null;
    }

    /// <summary>
    /// Writes room 0's pressure to the outer labels and room 1's to the inner labels, each followed
    /// by the translated hPa unit. Nothing is written unless both room entries are non-null.
    /// </summary>
    public virtual void setPressureText()
    {
        if (pieceParameters.RoomHandler.Rooms[0] != null && pieceParameters.RoomHandler.Rooms[1] != null)
        {
            foreach (TextMeshProUGUI text in pressureOutRoomText)
                text.text = pieceParameters.RoomHandler.Rooms[0].GetPressureText() + " " +  Language.Get(KeyTranslation.hPa);
            foreach (TextMeshProUGUI text in pressureInRoomText)
                text.text = pieceParameters.RoomHandler.Rooms[1].GetPressureText() + " " +  Language.Get(KeyTranslation.hPa);
        }
    }

    /// <summary>
    /// Only sets the flag. The panels change the next time setActiveCanvas runs, and IsLeverBlocked
    /// reads the flag on the next attempt.
    /// </summary>
    public void LockDoor()
    {
        isLocked = true;
    }

    public void UnlockDoor()
    {
        isLocked = false;
    }

    /// <summary>
    /// The key looks like "BuildingSpecificData?tag=42LockAuto" for building ID 42, and onLoad
    /// reads the same key.
    /// </summary>
    public void changeAutomaticOpen()
    {
        automaticOpen = !automaticOpen;

        if (automaticOpen == false)
        {
            ES2.Save(this.automaticOpen, "BuildingSpecificData?tag=" + pieceParameters.BuildingPiece.ID.ToString() + "LockAuto");

        }
        else
        {
            if (ES2.Exists("BuildingSpecificData?tag=" + pieceParameters.BuildingPiece.ID.ToString() + "LockAuto"))
            {
                ES2.Delete("BuildingSpecificData?tag=" + pieceParameters.BuildingPiece.ID.ToString() + "LockAuto");
            }
        }
    }

    /// <summary>
    /// On a closed door that is not blocked, this tries to open it. On an open or blocked door it
    /// plays the locked sound and shuts the door the same way CloseAirlock does.
    /// </summary>
    public void tryOpenManual()
    {
        if (!AirlockAnimator.GetBool("Open") && !IsLeverBlocked())
        {
            tryOpenDoor();
        }
        else
        {
            StartCoroutine(DoorIsLocked());
            AirlockAnimator.SetBool("Open", false);
            ForceEndAnimation(false);
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 5, false);
            stopSwap();
        }
    }

    /// <summary>
    /// A door counts as unpowered only when the energy gained is strictly below the current
    /// 10-minute demand, so equal values count as powered. The smaller font (20 instead of 24) goes
    /// with the inactive text.
    /// </summary>
    public void energyChange()
    {
        if (pieceParameters.powerDevice.getValueGained() < pieceParameters.powerDevice.GetValuePer10MinNow())
        {
            if (powerSupplyText.Length != 0)
                for (int i = 0; i < powerSupplyText.Length; i++)
                {
                    powerSupplyText[i].text = Language.Get(KeyTranslation.Inactive).ToUpper();
                    powerSupplyText[i].fontSize = 20;
                }
            noEnergy = true;
        }
        else
        {
            if (powerSupplyText.Length != 0)
                for (int i = 0; i < powerSupplyText.Length; i++)
                {
                    powerSupplyText[i].text = Language.Get(KeyTranslation.Active).ToUpper();
                    powerSupplyText[i].fontSize = 24;
                }
            noEnergy = false;
        }
    }

    /// <summary>
    /// closeHash is set before base.Awake runs. energyChange runs once before the listener is added
    /// so the starting state is right, and OnDestroy removes the listener.
    /// </summary>
    public override void Awake()
    {
        closeHash = Animator.StringToHash("Base Layer.Closed");
        _as = GetComponent<AudioSource>();
        base.Awake();
        energyChange();
        pieceParameters.powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
    }

    /// <summary>
    /// Audio goes to the first "Master" group found in the buildings mixer.
    /// </summary>
    void Start()
    {
        DataManager.OnLoadDataAfterBuildings += onLoad;
        _as.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.buildingsMixer.FindMatchingGroups("Master")[0];
    }

    /// <summary>
    /// The first branch runs when no door is tracked or the tracked door is fully closed. With
    /// auto-open on and this door being the last one opened, the first call only sets
    /// isOnlyOneDoorInTrigger, and the next trigger step opens the door. openMainMethod then resets
    /// the flag.
    /// </summary>
    public void tryOpenDoorMain()
    {
        if ((MonoSingleton<GameController>.Instance.doorAnimation == null ||
            (MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash
            == IrisOpener.closeHash && !MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetBool("Open"))))
        {
            // No energy also falls to the else branch and sets the flag without opening.
            if (noEnergy == false &&
            (!automaticOpen || MonoSingleton<GameController>.Instance.isOnlyOneDoorInTrigger ||
            MonoSingleton<GameController>.Instance.doorAnimation != this))
            {
                openMainMethod();
                MonoSingleton<GameController>.Instance.doorForceOpen = null;
            }
            else
            {
                MonoSingleton<GameController>.Instance.isOnlyOneDoorInTrigger = true;
            }

        }
        else
        {
            // While another door is open, this call shuts that door instead of opening this one,
            // so only one door is open at a time.
            if (MonoSingleton<GameController>.Instance.doorAnimation != this)
            {
                if (MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash
                    != IrisOpener.closeHash && MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetBool("Open"))
                {
                    closeAnother();
                }
            }
        }
    }


    /// <summary>
    /// Called repeatedly from OnTriggerStay. It either starts or continues decompression on this
    /// door, or passes on to tryOpenDoorMain. A running lever sequence or a blocked lever plays a
    /// refusal clip instead.
    /// </summary>
    public virtual void tryOpenDoor()
    {
        if (MonoSingleton<GameController>.Instance.doorForceOpen != null || IsLeverBlocked())
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.interfaceClips, 11, false);
        }
        else
        {
            // This door is not equalising yet. Any other equalising door is stopped, and then this
            // door starts decompressing if the pressure gap is over 10, for example 100 against
            // 40. End doors skip this check when the two room volumes are within 10 of each other.
            if (MonoSingleton<GameController>.Instance.doorDecompression == null || MonoSingleton<GameController>.Instance.doorDecompression != this)
            {
                if (MonoSingleton<GameController>.Instance.doorDecompression != null)
                {
                    MonoSingleton<GameController>.Instance.doorDecompression.stopDecompress();
                }
                if (!isEndDoor || Mathf.Abs(pieceParameters.RoomHandler.Rooms[0].TotalVolume - pieceParameters.RoomHandler.Rooms[1].TotalVolume) > 10)
                {
                    if (Mathf.Abs(pieceParameters.RoomHandler.Rooms[0].getPressure() - pieceParameters.RoomHandler.Rooms[1].getPressure()) > 10)
                    {
                        MonoSingleton<GameController>.Instance.doorDecompression = this;
                        MonoSingleton<GameController>.Instance.doorDecompression.startDecompress();
                        return;
                    }
                }

            }
            else
            {
                // This door is already equalising. It opens once the gap drops below 10, for
                // example 100 against 95, and otherwise keeps waiting. A gap of exactly 10 keeps
                // waiting here, although the first branch would have opened at that value.
                if (Mathf.Abs(pieceParameters.RoomHandler.Rooms[0].getPressure() - pieceParameters.RoomHandler.Rooms[1].getPressure()) < 10)
                {
                    MonoSingleton<GameController>.Instance.doorDecompression.stopDecompress();
                }
                else
                {
                    return;
                }

            }
            tryOpenDoorMain();
        }
    }


    /// <summary>
    /// The close clip plays on the IrisOpener found under the tracked door's animator, and then
    /// that door's swap and end animation stop.
    /// </summary>
    public virtual void closeAnotherMain()
    {
        MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetComponentInChildren<IrisOpener>().PlayCloseSound();

        MonoSingleton<GameController>.Instance.doorAnimation.stopSwap();
        MonoSingleton<GameController>.Instance.doorAnimation.StopEndAnimation();
    }

    /// <summary>
    /// Unity's bool conversion skips a tracked door that is null or destroyed. doorAnimation itself
    /// is left in place, so tryOpenDoorMain waits until that animator reaches Closed.
    /// </summary>
    public override void closeAnother()
    {
        if (MonoSingleton<GameController>.Instance.doorAnimation)
        {
            MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.SetBool("Open", false);
            MonoSingleton<GameController>.Instance.doorAnimation.ForceEndAnimation(false);
            closeAnotherMain();
        }
    }

    /// <summary>
    /// Decides the opening effects. The code picks the player's side, activates that side's
    /// interior, and schedules air, explosion or push effects by Invoke with method-name strings.
    /// Renaming those methods would silently stop the effects.
    /// </summary>
    public virtual void openMainMethodSub()
    {
        if (inRoomPoint != null)
        {


            // sideSwitched swaps which room index counts as the player's side. The air particles'
            // grandparent is turned to face the point on that side.
            direction = chceckPlayerinOrOutRoom();
            if (direction == GameControllerSecond.PlayerState.Inside)
            {
                airParticle.transform.parent.parent.rotation = inRoomPoint.transform.rotation;
                if (pieceParameters.RoomHandler.Rooms.Count > 0)
                pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].SetActiveRoomInterior(true, null);
            }
            else
            {
                airParticle.transform.parent.parent.rotation = outRoomPoint.transform.rotation;
                if (pieceParameters.RoomHandler.Rooms.Count > 1)
                pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].SetActiveRoomInterior(true, null);
            }
        }
        // End door branch. The explosion faces 180 degrees when room 0 has an inside state.
        if (isEndDoor)
        {
            BuildingRoomSelector.Instance.ActualRoomController.SetPlayerOutside();

            if (pieceParameters.RoomHandler.Rooms[0].HasInsideState)
            {
                this.explosion.transform.parent.localEulerAngles = new Vector3(0, 180, 0);
            }
            else
            {
                this.explosion.transform.parent.localEulerAngles = new Vector3(0, 0, 0);
            }

            // Volumes more than 10 apart: a pressure gap over 10 scales the explosion by 1 + (gap
            // - 10) / 40. A gap of 90 gives 3, and a gap of 11 gives 1.025. The explosion is
            // scheduled at 0.7 s and the large air effect at 0.2 s.
            if (Mathf.Abs(pieceParameters.RoomHandler.Rooms[0].TotalVolume - pieceParameters.RoomHandler.Rooms[1].TotalVolume) > 10)
            {
                var pressureDif = Mathf.Abs(pieceParameters.RoomHandler.Rooms[0].getPressure() - pieceParameters.RoomHandler.Rooms[1].getPressure());
                if (pressureDif > 10)
                {
                    float powerEff = 1 + (pressureDif - 10) / 40;
                    this.explosion.forceModifier = powerEff;

                    Invoke("explosionAfterTime", 0.7f);
                    Invoke("airAfterTime", 0.2f);
                }
                else
                {
                    Invoke("airSmallAfterTime", 0.2f);
                }
            }
            else
            {
                // Volumes within 10: a gap over 20 gives the large air effect and a push of the
                // player at 1.0 s. Otherwise only the small air effect plays.
                if (Mathf.Abs(pieceParameters.RoomHandler.Rooms[0].getPressure() - pieceParameters.RoomHandler.Rooms[1].getPressure()) > 20)
                {
                    Invoke("airAfterTime", 0.2f);
                    Invoke("movePlayerAfterTime", 1.0f);
                }
                else
                {
                    Invoke("airSmallAfterTime", 0.2f);
                }
            }
        }
        else
        {
            // Inner door branch. It picks the smaller room by volume, and a tie picks room 0. If
            // that room has 10 or less volume, only the small air effect plays.
            int indexLowerVol = (pieceParameters.RoomHandler.Rooms[0].TotalVolume > pieceParameters.RoomHandler.Rooms[1].TotalVolume) ? 1 : 0;
            if (pieceParameters.RoomHandler.Rooms[indexLowerVol].TotalVolume > 10)
            {
                var pressureDif = Mathf.Abs(pieceParameters.RoomHandler.Rooms[0].getPressure() - pieceParameters.RoomHandler.Rooms[1].getPressure());
                if (pressureDif > 10)
                {
                    // The explosion points away from the higher-pressure room: 180 degrees when
                    // room 0 is higher.
                    if (pieceParameters.RoomHandler.Rooms[0].getPressure() > pieceParameters.RoomHandler.Rooms[1].getPressure())
                    {
                        this.explosion.transform.parent.localEulerAngles = new Vector3(0, 180, 0);
                    }
                    else
                    {
                        this.explosion.transform.parent.localEulerAngles = new Vector3(0, 0, 0);
                    }

                    float powerEff = 1 + (pressureDif - 10) / 40;
                    this.explosion.forceModifier = powerEff;

                    Invoke("explosionAfterTime", 0.7f);
                    Invoke("airAfterTime", 0.2f);
                }
                else
                {
                    Invoke("airSmallAfterTime", 0.2f);
                }
            }
            else
            {
                Invoke("airSmallAfterTime", 0.2f);
            }
        }
        // The occlusion portal opens after every branch.
        OpenOcclusionPortal();
    }

    /// <summary>
    /// Refused, with a helmet GUI message, while GameControllerSecond reports a door already open.
    /// Otherwise this door becomes the tracked door before it animates, which tryOpenDoorMain and
    /// closeAnother rely on.
    /// </summary>
    public void openMainMethod()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.isDoorOpen == false)
        {
            MonoSingleton<GameController>.Instance.doorAnimation = this;
            AirlockAnimator.SetBool("Open", true);
            ForceEndAnimation(true);

            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 4, false);
            MonoSingleton<GameController>.Instance.isOnlyOneDoorInTrigger = false;
            startSwap();
            TryPlaySound();

            openMainMethodSub();
            // A cable the player is dragging is dropped when the door opens.
            if (GameController.LocalPlayer.SelectedDragableObject.Get() != null)
            {
                if (GameController.LocalPlayer.SelectedDragableObject.Get() is IDragCable)
                {
                    GameController.LocalPlayer.DragObject.TryStop();
                }
            }
        }
        else
        {
            GameControllerSecond.helmetGUI.enableOpenDoorText();
        }
    }

    /// <summary>
    /// An alert plays unless both rooms are at about 100 pressure.
    /// </summary>
    protected virtual void TryPlaySound()
    {
        if (!Mathf.Approximately(pieceParameters.RoomHandler.Rooms[0].getPressure(), 100) || !Mathf.Approximately(pieceParameters.RoomHandler.Rooms[1].getPressure(), 100))
        {
            MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[26], 0);
        }
    }

    /// <summary>
    /// Spawns a detached copy of the template explosion at the template's pose and enables it. It
    /// then checks the player's health after a second, shuts this airlock and throws the player
    /// into ragdoll, with this door passed as the cause.
    /// </summary>
    public void explosionAfterTime()
    {
        ExplosionEffect expla = Instantiate(explosion);
        expla.transform.rotation = explosion.transform.rotation;
        expla.transform.position = explosion.transform.position;
        expla.transform.SetNullParent();
        expla.gameObject.SetActive(true);

        StartCoroutine(CheckPlayerHP(GameController.LocalPlayer));

        CloseAirlock();
        PlayerRagdollController.Instance.PressureExplosionAirlock = this;
        PlayerRagdollController.Instance.OnCrashRagdoll();
    }

    /// <summary>
    /// Health is read one second later, so a death caused by the blast counts toward the
    /// airlock-pressure achievement.
    /// </summary>
    private IEnumerator CheckPlayerHP(PlayerEventHandler handler)
    {
        yield return new WaitForSeconds(1);
        if(handler.Health.Get()<=0)
        GameControllerSecond.Achievements.ProgressDumpWays(AchievementsManager.DumpWaysDead.AirlockPressure);
    }

    public void PlayCloseSound()
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 5, false);
    }

    /// <summary>
    /// Large air effect: a building clip plus the main particle system and its children. A missing
    /// system is skipped.
    /// </summary>
    public void airAfterTime()
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 7, false);
        if (airParticle != null)
        {
            airParticle.Play(true);
        }
    }

    /// <summary>
    /// Small air effect, with its own clip and particle system.
    /// </summary>
    public void airSmallAfterTime()
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 6, false);
        if (airParticleSmall != null)
        {
            airParticleSmall.Play(true);
        }
    }


    public void movePlayerAfterTime()
    {
        StartCoroutine(movePlayerCor());
    }

    /// <summary>
    /// Pushes the player from the side they opened from toward the other point. It makes 30 moves
    /// of 0.038 times the vector between the points, which is 1.14 times that distance in total.
    /// </summary>
    private IEnumerator movePlayerCor()
    {
        Vector3 directionVec;
        if (direction == GameControllerSecond.PlayerState.Inside)
        {
            directionVec = (this.outRoomPoint.transform.position - this.inRoomPoint.transform.position) * 0.038f;
        }
        else
        {
            directionVec = (this.inRoomPoint.transform.position - this.outRoomPoint.transform.position) * 0.038f;
        }

        for (int i = 0; i < 30; i++)
        {
            GameController.LocalPlayer.GetComponent<CharacterController>().Move(directionVec);
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Runs every physics step while the player overlaps the trigger. It claims airlockTrigger and,
    /// with auto-open on, keeps calling tryOpenDoor, which is how decompression is polled.
    /// </summary>
    public virtual void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            MonoSingleton<GameControllerSecond>.Instance.airlockTrigger = this;

            if (automaticOpen)
            {
                tryOpenDoor();
            }
        }
    }

    /// <summary>
    /// Shows the control canvases when the player enters.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            MonoSingleton<GameControllerSecond>.Instance.airlockTrigger = this;
            setActiveCanvas(true);
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            CloseAirlock();
        }
    }

    /// <summary>
    /// Clears airlockTrigger only if this door holds it, since another airlock may already have
    /// claimed it. It stops this door's own decompression, shuts the door if Open is set, hides the
    /// canvases, and sets the dust mask for end doors.
    /// </summary>
    private void CloseAirlock()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.airlockTrigger == this)
        {
            MonoSingleton<GameControllerSecond>.Instance.airlockTrigger = null;
        }

        if (MonoSingleton<GameController>.Instance.doorDecompression == this)
        {
            MonoSingleton<GameController>.Instance.doorDecompression.stopDecompress();
        }

        if (AirlockAnimator.GetBool("Open"))
        {
            AirlockAnimator.SetBool("Open", false);
            ForceEndAnimation(false);
            MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 5, false);
            stopSwap();
        }

        CloseOcclusionPortal();
        setActiveCanvas(false);

        // For end doors, the dust mask is on when isInside is true and off otherwise.
        if (isEndDoor)
        {
            if (isInside())
            {
                MonoSingleton<PlayerDayCycle>.Instance.enableDustMask();
            }
            else
            {
                MonoSingleton<PlayerDayCycle>.Instance.disableDustMask();
            }
        }
    }



    public void onSave()
    {

    }

    /// <summary>
    /// Restores a saved auto-open value. Errors are logged and not rethrown, so one bad entry does
    /// not stop the loading event chain.
    /// </summary>
    public void onLoad()
    {
        try
        {
            if (ES2.Exists("BuildingSpecificData?tag=" + pieceParameters.BuildingPiece.ID.ToString() + "LockAuto"))
            {
                automaticOpen = ES2.Load<bool>("BuildingSpecificData?tag=" + pieceParameters.BuildingPiece.ID.ToString() + "LockAuto");
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }

    }

    /// <summary>
    /// Undoes the subscriptions made in Start and Awake and gives up airlockTrigger if this door
    /// holds it. The singleton check avoids using a null instance.
    /// </summary>
    void OnDestroy()
    {
        DataManager.OnLoadDataAfterBuildings -= onLoad;
        pieceParameters.powerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);

        if(MonoSingleton<GameControllerSecond>.Instance != null)
        if (MonoSingleton<GameControllerSecond>.Instance.airlockTrigger == this)
        {
            MonoSingleton<GameControllerSecond>.Instance.airlockTrigger = null;
        }

        // Stops a pending WaitForAnimationEnd so it does not run on a destroyed door.
        if(forceCloseOpenCoroutine != null)
        {
            StopCoroutine(forceCloseOpenCoroutine);
            forceCloseOpenCoroutine = null;
        }
    }

    /// <summary>
    /// Refreshes the panels first. Canvases are shown while the player is in the trigger, and the
    /// sprites are shown otherwise.
    /// </summary>
    protected virtual void setActiveCanvas(bool isActive)
    {
        DisplayProperPanels();
        canvasRoom0.SetActive(isActive);
        canvasRoom1.SetActive(isActive);
        spriteRoom0.SetActive(!isActive);
        spriteRoom1.SetActive(!isActive);
    }

    protected virtual IEnumerator interiorEnumerator()
    {
        yield return null;
    }

    /// <summary>
    /// On close, hands the player's room over to the other side. Take a = 0 and b = 1, swapped when
    /// sideSwitched. If the player is Inside, room a's interior is turned off in favour of room b
    /// and the player is placed in room b. If Outside, a and b swap roles. If PlayerState1 is
    /// Outside, only the interior is turned off and the saved room is cleared.
    /// </summary>
    public override void waitForClose()
    {
        if (isEndDoor)
        {
            setPlayerinOrOutRoom();
        }

        if (pieceParameters.RoomHandler.Rooms.Count > 1)
        {
            // Both sides being the same room means there is nothing to switch.
            if (pieceParameters.RoomHandler.Rooms[0] == pieceParameters.RoomHandler.Rooms[1])
            {
                return;
            }

            direction = chceckPlayerinOrOutRoom();

            if (direction == GameControllerSecond.PlayerState.Inside)
            {
                if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Outside)
                {
                    if (pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].HasInsideState)
                    {
                        pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].SetActiveRoomInterior(false, pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1]);
                    }
                    // Needs a piece attached to the target socket, whose parameters are passed on.
                    pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].SetPlayerInsideAndRemoveOldInsideRoom(pieceParameters.RoomHandler.Sockets[sideSwitched ? 0 : 1].attachedSocked[0].Piece.pieceParameters);
                }
                else
                {
                    if (pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].HasInsideState)
                        pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].SetActiveRoomInterior(false, null);
                    BuildingRoomSelector.Instance.ActualRoomController.SetActualRoomToSave(null);
                }
            }
            else
            {
                if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Outside)
                {
                    if (pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].HasInsideState)
                    {
                        pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].SetActiveRoomInterior(false, pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0]);
                    }
                    pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].SetPlayerInsideAndRemoveOldInsideRoom(pieceParameters.RoomHandler.Sockets[sideSwitched ? 1 : 0].attachedSocked[0].Piece.pieceParameters);
                }
                else
                {
                    if (pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].HasInsideState)
                        pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].SetActiveRoomInterior(false, null);
                    BuildingRoomSelector.Instance.ActualRoomController.SetActualRoomToSave(null);
                }

            }
        }
    }


    /// <summary>
    /// Marks the room on the player's far side, using the same index mapping as waitForClose, as
    /// the room to save the player in. When PlayerState1 is Outside, a room with only one piece is
    /// not marked, and the saved room is cleared instead.
    /// </summary>
    public override void CheckIsPlayerInsideToSave()
    {
        direction = chceckPlayerinOrOutRoom();
        if (direction == GameControllerSecond.PlayerState.Inside)
        {
            if (pieceParameters.RoomHandler.Rooms.Count > 1)
            {
                if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Outside)
                {
                    pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].SetIsPlayerInsideToSave(true, true);
                }
                else
                {
                    if (pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].Pieces.Count > 1)
                    {
                        pieceParameters.RoomHandler.Rooms[sideSwitched ? 0 : 1].SetIsPlayerInsideToSave(true, true);
                    }
                    else
                    {
                        BuildingRoomSelector.Instance.ActualRoomController.SetActualRoomToSave(null);
                    }
                }
            }
        }
        else
        {
            if (pieceParameters.RoomHandler.Rooms.Count > 1)
            {
                if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Outside)
                {
                    pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].SetIsPlayerInsideToSave(true, true);
                }
                else
                {
                    if (pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].Pieces.Count > 1)
                    {
                        pieceParameters.RoomHandler.Rooms[sideSwitched ? 1 : 0].SetIsPlayerInsideToSave(true, true);
                    }
                    else
                    {
                        BuildingRoomSelector.Instance.ActualRoomController.SetActualRoomToSave(null);
                    }
                }
            }
        }



    }

    /// <summary>
    /// The player counts as in reach when they are no more than 0.3 above the door's pivot and
    /// within 1 unit horizontally after flattening. A player 0.5 above the door is out of reach at
    /// any distance.
    /// </summary>
    protected bool IsPlayerInRadius(PlayerEventHandler player)
    {
        if (player.transform.position.y - transform.position.y > 0.3f)
            return false;
        var playerPosition = FlatVector.Get(player.transform.position);
        var position = FlatVector.Get(transform.position);
        return Vector3.Distance(playerPosition, position) < 1.0f;
    }

    /// <summary>
    /// Forgets the hand target and releases the player's hand.
    /// </summary>
    public void DiscardLHandAim()
    {
        lHandAim = null;
        PlayerAnimatorController.Instance.SetLHandTransform(null);
    }

    /// <summary>
    /// Turns on exactly one panel group. Locked wins, then the helmet warning on end doors without
    /// a helmet, then the default group. The local variable shadows the field with the same value.
    /// </summary>
    private void DisplayProperPanels()
    {
        var isLocked = this.isLocked;
        var notEquiped = !isLocked && (isEndDoor && !GameControllerSecond.Instance.PlayerHasHelmet);
        var shouldShowDefaultPanel = !isLocked && !notEquiped;

        foreach (var panel in lockedPanels)
            panel.SetActive(isLocked);
        foreach (var panel in warningEquipHelmetPanels)
            panel.SetActive(notEquiped);
        foreach (var panel in defaultPanels)
            panel.SetActive(shouldShowDefaultPanel);
    }

    /// <summary>
    /// Does nothing unless occlusionPortal is set, and occPortal must be assigned when it is.
    /// </summary>
    public override void OpenOcclusionPortal()
    {
        if (occlusionPortal)
        {
            occPortal.Open();
        }
    }

    public override void CloseOcclusionPortal()
    {
        if (occlusionPortal)
        {
            occPortal.Close();
        }
    }

    /// <summary>
    /// Waits the fixed delay, then the current state length of the tracked door's animator, which
    /// may not be this door's. It then jumps this animator to the end of stateName, with zero fade
    /// at normalized time 1, and clears the handle that OnDestroy checks.
    /// </summary>
    protected override IEnumerator WaitForAnimationEnd(string stateName)
    {

        yield return new WaitForSeconds(waitingForAnimation); //time for other animators;
        yield return new WaitForSeconds(MonoSingleton<GameController>.Instance.doorAnimation.AirlockAnimator.GetCurrentAnimatorStateInfo(0).length);
        AirlockAnimator.CrossFade(stateName, 0f, 0, 1f);
        forceCloseOpenCoroutine = null;
    }
}
