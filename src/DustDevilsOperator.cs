/*
 * Runs a dust-devil weather event over the children of _dustDevilsHolder, each carrying a
 * SmallTornado. Enabler is called once to start and then each frame from Update, switching on a
 * random number of children one by one after 3–8 s gaps; Disabler later fades the same children
 * out, in the same order, through SmallTornado.StopVisual. A SmallTornado near the player reports
 * through WhoWantAffectPlayer, and the nearest one arms AffectPlayer, which Update then runs every
 * frame to sweep the player around it. The shared index and _randomDustToActivate tie both passes
 * together, and a looping weather clip fades with isActive.
 */
using Evlemex.OccupyMars.Core;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using DG.Tweening;

public class DustDevilsOperator : MonoBehaviour, IWeather
{
    /// <summary>
    /// Gates the push in AffectPlayer for every instance; reset to true in Start, OnDisable,
    /// OnDestroy and on quit so a value set elsewhere does not outlive this object.
    /// </summary>
    public static bool affectPlayerop = true;
    /// <summary>
    /// Scales the push in both the flying and walking branches of AffectPlayer; reset to 1 at the
    /// same points as affectPlayerop.
    /// </summary>
    public static float affectPowerop = 1f;

    [SerializeField]
    private AudioSource audioSource;
    /// <summary>
    /// Set once every chosen devil is enabled; Disabler does nothing until it is true, so a stop
    /// request made earlier waits for the enable pass to finish.
    /// </summary>
    public bool _dustStormFullPending = false;

    public GameObject _dustDevilsHolder;
    private bool _enablerActivator = false;
    private bool _activatorDelayer = false;
    private float _activatorDelayTime = 0;
    private float _activatorDelayTimeCounter = 0;
    /// <summary>
    /// How many children the event uses, from 1 to childCount − 1 because the int Random.Range
    /// upper bound is exclusive; also the stop count for Disabler.
    /// </summary>
    private int _randomDustToActivate = 0;
    /// <summary>
    /// Next child to enable or disable; shared by both passes and set back to 0 at the end of each.
    /// </summary>
    private int index = 0;

    private bool _disablerActivator = false;
    private float _disablerDelayTime = 0;
    private float _disablerDelayTimeCounter = 0;

    private GameObject _closestDustDevil;
    public float _closestDistance = 0;
    public float _distanceToPush = 100f;
    /// <summary>
    /// Extra radius on top of _distanceToPush within which devils still report and the push stays
    /// armed.
    /// </summary>
    public float _marginAffectPlayer = 0;
    private bool _startAffectPlayer = false;

    public float pushForceMultipler = 0.01f;

    public Vector3 _angler;
    public Vector3 _pushForce;

    private float crouchForce;

    private bool isActive = false;
    private void Start()
    {
        DifficultLevel();
        affectPlayerop = true;
        affectPowerop = 1f;
    }

    private void Update()
    {
        ShouldPlayMusic();
        if (_enablerActivator)
        {
            Enabler();
        }
        if (_disablerActivator)
        {
            // Extra fade on top of ShouldPlayMusic while stopping; both steps are per frame, not
            // scaled by deltaTime.
            audioSource.volume -= 0.003f;
            Disabler();
        }
        if (_startAffectPlayer)
        {
            AffectPlayer();
        }

    }

    private void ShouldPlayMusic()
    {
        if (isActive)
        {
            if (!audioSource.isPlaying)
            {
                audioSource.clip = UltimateSurvival.MonoSingleton<SoundManager>.Instance.weatherClips[1];
                audioSource.loop = true;
                audioSource.Play();
            }

            audioSource.volume += 0.003f;
        }
        else
        {
            audioSource.volume -= 0.003f;
        }

        if(audioSource.volume <= 0.0f)
        {
            audioSource.loop = false;
            audioSource.Stop();
        }
    }


    public void Enabler()
    {
        // Runs on every call, so the current weather quality setting reaches all children
        // throughout the enable pass.
        SetQuality((Evlemex.OccupyMars.GameSettings.QualityController.WeatherQualityLevel)Evlemex.OccupyMars.GameSettings.Values.Graphics.WEATHER_QUALITY);
        if (_enablerActivator)
        {
            if (_activatorDelayer)
            {
                    _activatorDelayTimeCounter += Time.deltaTime;

                    if (_activatorDelayTimeCounter >= _activatorDelayTime)
                    {
                        // Activating the child runs its SmallTornado.OnEnable and Setup; isActive
                        // lets ShouldPlayMusic start the loop and WhoWantAffectPlayer arm the
                        // push.
                        GameObject _toActivate = _dustDevilsHolder.transform.GetChild(index).gameObject;
                        isActive = true;
                        _toActivate.SetActive(true);
                        index++;

                        // Example: with _randomDustToActivate 3, children 0, 1 and 2 come on after
                        // three separate gaps; after the third, index returns to 0 and the storm
                        // is marked full.
                        if (index < _randomDustToActivate)
                        {
                            _activatorDelayer = false;
                        }
                        else
                        {
                            index = 0;
                            _dustStormFullPending = true;
                            _activatorDelayer = false;
                            _enablerActivator = false;
                        }
                    }    
            }
            else
            {
                // Arms the next gap; the counter restarts so time before arming is not counted.
                _activatorDelayTimeCounter = 0;
                _activatorDelayTime = Random.Range(3f, 8f);
                _activatorDelayer = true;
            }

        }
        else
        {
         
            // First call: choose the count; from now on Update calls Enabler each frame because
            // _enablerActivator is set.
            _randomDustToActivate = Random.Range(1, _dustDevilsHolder.transform.childCount);

            _enablerActivator = true;
        }
    }

    /// <summary>
    /// The first call arms a random 0.1 to 0.5 s delay. Each later stop re-arms a new delay through
    /// the recursive call. Children are stopped in order from index 0 up to but not including
    /// _randomDustToActivate.
    /// </summary>
    public void Disabler()
    {

        if (_disablerActivator)
        {
            if (_dustStormFullPending)
            {
                _disablerDelayTimeCounter += Time.deltaTime;

                if (_disablerDelayTimeCounter >= _disablerDelayTime)
                {
                    // StopVisual starts the child's 10 s fade-out; the child deactivates itself
                    // when it ends, so it can be re-enabled in a later event.
                    GameObject _toDisable = _dustDevilsHolder.transform.GetChild(index).gameObject;

                    _toDisable.GetComponent<SmallTornado>().StopVisual();
                    // Clearing isActive lets ShouldPlayMusic fade the loop and stops
                    // WhoWantAffectPlayer from arming the push.
                    isActive = false;

                    index++;

                    if (index >= _randomDustToActivate)
                    {
                        index = 0;
                        _disablerActivator = false;

                        _startAffectPlayer = false;
                        _dustStormFullPending = false;
                        audioSource.loop = false;
                        audioSource.Stop();
                    }
                    else
                    {
                        _disablerActivator = false;
                            Disabler();
                    }
                }
            }
        }
        else
        {

            _disablerDelayTimeCounter = 0;
            _disablerDelayTime = Random.Range(0.1f, 0.5f);

            _disablerActivator = true;
        }
    }


    public void WhoWantAffectPlayer(GameObject _whoIsChecking)
    {
        // The first report seeds the comparison, so it passes the check below; later callers
        // replace it when as close or closer, ties going to the newest caller.
        if (_closestDustDevil == null)
        {
            _closestDustDevil = _whoIsChecking;
        }

        if (_whoIsChecking.transform.parent.GetComponent<SmallTornado>()._distanceToPlayer <= _closestDustDevil.transform.parent.GetComponent<SmallTornado>()._distanceToPlayer)
        {
            _closestDustDevil = _whoIsChecking;
            _closestDistance = _closestDustDevil.transform.parent.GetComponent<SmallTornado>()._distanceToPlayer;


            // Inside the armed radius while active, the call to AffectPlayer only sets
            // _startAffectPlayer through its else branch; Update then applies the push each frame.
            if (_closestDustDevil.transform.parent.GetComponent<SmallTornado>()._distanceToPlayer < (_distanceToPush + _marginAffectPlayer))
            {
                if (!_startAffectPlayer)
                {
                    if (isActive)
                    {
                        AffectPlayer();
                    }
                   
                }
              
            }
            else
            {
                _startAffectPlayer = false;
            }
        }
    }
    void AffectPlayer()
    {
        // Pushes only when the nearest devil is inside _distanceToPush, the player is outside and
        // not weather-safe, and the player is in no area, in one open to weather, or in an outpost
        // area.
        if (_startAffectPlayer && affectPlayerop)
        {
            if (_closestDustDevil.transform.parent.GetComponent<SmallTornado>()._distanceToPlayer < _distanceToPush)
            {

                if (UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside && !UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.WeatherSafe)
                {
                   
                    if (!UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea() || UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.SusceptibleToWeatherEffects() || UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.GetComponent<OutpostInsideArea>())
                    {
                        // An open change panel is cancelled by the push, except while the pause
                        // menu or touchscreen panel is open, when this frame's push is skipped
                        // entirely.
                        if (GameControllerSecond.MasterChangePanel != null)
                        {
                            if (UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.IsActive || UltimateSurvival.MonoSingleton<PlayerTouchscreen>.Instance.opened)
                            {
                                return;
                            }
                            GameControllerSecond.MasterChangePanel.InstantCancel();
                        }


                        if (GameController.LocalPlayer.Crouch.Active)
                        {
                            crouchForce = 0.3f;
                        }
                        else
                        {
                            crouchForce = 1;
                        }

                        // Horizontal unit direction from the devil to the player; the player's own
                        // y is used so height does not tilt it.
                        _angler = GameController.LocalPlayer.transform.position - new Vector3(_closestDustDevil.transform.position.x, GameController.LocalPlayer.transform.position.y, _closestDustDevil.transform.position.z);
                        _angler = _angler.normalized;


                        // Turning (x, z) into (z, −x) gives a horizontal vector at right angles to
                        // that direction, so the player is swept around the devil; the y term adds
                        // a lift of at most about 0.14.
                        Vector3 _pushFace = new Vector3(_angler.z, Mathf.Abs((_angler.z + _angler.x) * 0.1f), _angler.x * -1);

                        // Grows toward the centre. Example with multiplier 0.01, _distanceToPush
                        // 100, distance 60, standing: 0.01 × 40 × 1 = 0.4 times the direction.
                        _pushForce = (_pushFace) * (pushForceMultipler * Mathf.Abs(_distanceToPush - _closestDustDevil.transform.parent.GetComponent<SmallTornado>()._distanceToPlayer) * crouchForce);


                        if (GameController.LocalPlayer.Fly.Active)
                        {
                            // Flying applies the multiplier a second time and moves the controller
                            // directly: the example gives 0.4 × 0.01 = 0.004 per frame.
                            _pushForce = _pushForce * pushForceMultipler * affectPowerop;
                            GameController.LocalPlayer.GetComponent<CharacterController>().Move(_pushForce);
                        }
                        else
                        {

                            // Lerp clamps its factor, falling from 1 at the centre to 0 at
                            // _distanceToPush; _closestDistance is the value from the last report.
                            // With 60 the example gives 0.025 × 0.4 × 0.4 = 0.004.
                            _pushForce = 0.025f * _pushForce * Mathf.Lerp(1, 0, _closestDistance / _distanceToPush) * affectPowerop;
                            GameControllerSecond.CCDriven.addNewMoveOffset(_pushForce);
                        }
                    }
                }
            }
        }
        else
        {
            _startAffectPlayer = true;
        }
    }


    public void SetQuality(Evlemex.OccupyMars.GameSettings.QualityController.WeatherQualityLevel qualityLevel)
    {
        for (int i = 0; i < _dustDevilsHolder.transform.childCount; i++)
        {
            _dustDevilsHolder.transform.GetChild(i).GetComponent<SmallTornado>().SetQuality(qualityLevel);
        }
    }




    private void DifficultLevel()
    {
        // Each level cuts the push radius by 25: from 100, difficulty 0 gives 50, difficulty 1
        // gives 75, difficulty 2 or more leaves 100.
        int _level = Mathf.Clamp(2 - Freeplay.Data.FreeplayStartConditions.DIFFICULTY_LEVEL, 0, 10);

        if (_level != 0)
        {
            _distanceToPush -= _level * 25;
        }
    }
    private void OnDisable()
    {
        affectPlayerop = true;
        affectPowerop = 1f;
    }
    private void OnApplicationQuit()
    {
        affectPlayerop = true;
        affectPowerop = 1f;
    }
    private void OnDestroy()
    {
        affectPlayerop = true;
        affectPowerop = 1f;
    }
}
