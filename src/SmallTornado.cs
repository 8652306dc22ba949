/*
 * Animates one dust devil: a root placed on terrain near the player, a moving mesh wandering
 * between random ground targets, four bones that spin and wobble, and a particle material whose
 * _OnOff value fades the effect in and out. Enabling runs Setup, which arms each state machine,
 * and Update advances whichever flags are set. _DustIntense also scales travel speed, so the devil
 * starts still and speeds up as it appears. It periodically measures its distance to the player
 * and reports to DustDevilsOperator when close; StopVisual fades it out and DustDevilEnded resets
 * and hides it.
 */
using static Evlemex.OccupyMars.GameSettings.QualityController;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

public class SmallTornado : MonoBehaviour
{
    private bool _dustDevilPending = false;
    private bool _rotate = false;
    private bool _moving = false;
    /// <summary>
    /// Set in Setup with a 4-in-20 chance, as Random.Range(0, 20) returns 16–19 for it; such devils
    /// spawn and wander within 100 units of the player instead of 350.
    /// </summary>
    private bool _annoyingToPlayer = false;

    /// <summary>
    /// Degrees about each bone's local y per frame, not scaled by deltaTime.
    /// </summary>
    private Vector3 _rotateSpeed = new Vector3(0, 5, 0);
    /// <summary>
    /// Units per second at full intensity; PlayerInterference raises it for far devils.
    /// </summary>
    private float _movingSpeed = 4;

    public GameObject _parentMovingMesh;
    public GameObject _particle;

    public GameObject _bone1Go;
    public GameObject _bone2Go;
    public GameObject _bone3Go;
    public GameObject _bone4Go;


    private Vector3 _startTargetPos;
    private Vector3 _targetPos;
    private Vector3 _bone1PosDefault;
    private Vector3 _bone2PosDefault;
    private Vector3 _bone3PosDefault;
    private Vector3 _bone4PosDefault;

    private float _playerRange;

    public Material _particleMaterial;
    public ParticleSystem[] particleEmitters;
    public DustDevilsOperator dustDevilsOperator;

    private bool _matInstantiate = false;
    private bool _startVisual = false;
    private float _startStopTime = 0;
    /// <summary>
    /// Fade level 0–1 written to _OnOff; also multiplies movement speed in DoMove.
    /// </summary>
    public float _DustIntense = 0;
    private bool _StopVisual = false;

    private void OnEnable()
    {
        // Reading .material gives this renderer its own material instance; MaterialIntantiate then
        // assigns that one instance to all emitters so a single _OnOff value drives them together.
        _particleMaterial = particleEmitters[0].GetComponent<ParticleSystemRenderer>().material;

        _bone1PosDefault = _bone1Go.transform.localPosition;
        _bone2PosDefault = _bone2Go.transform.localPosition;
        _bone3PosDefault = _bone3Go.transform.localPosition;
        _bone4PosDefault = _bone4Go.transform.localPosition;
        _playerRange = 50;

        _dustDevilPending = false;
        _rotate = false;
        _moving = false;
        Setup();
    }

    private void Update()
    {
        if (_rotate)
        {
            DoRotate();
        }
        if (_moving)
        {
            Moving();
        }
        if (_startVisual)
        {
            StartVisual();
        }
        if (_matInstantiate)
        {
            MaterialIntantiate();
        }
        if (_StopVisual)
        {
            StopVisual();
        }
        if (_playerDistanceChecker)
        {
            PlayerInterference();
        }
    }

    void MaterialIntantiate()
    {
        // The call from Setup only sets the flag; on the next frame Update shares the material and
        // starts it hidden at 0.
        if (_matInstantiate)
        {
            for (int i = 0; i < particleEmitters.Length; i++)
            {
                particleEmitters[i].GetComponent<ParticleSystemRenderer>().material = _particleMaterial;
            }

            _matInstantiate = false;

            _particleMaterial.SetFloat("_OnOff", 0);
        }
        else
        {
            _matInstantiate = true;
        }
    }

    void Setup()
    {
        transform.localPosition = Vector3.zero;
        _parentMovingMesh.transform.localPosition = Vector3.zero;
        _parentMovingMesh.transform.localScale = Vector3.one;

        _bone1Go.transform.localPosition = _bone1PosDefault;
        _bone2Go.transform.localPosition = _bone2PosDefault;
        _bone3Go.transform.localPosition = _bone3PosDefault;
        _bone4Go.transform.localPosition = _bone4PosDefault;
        _playerRange = 100;

        _dustDevilPending = false;
        _rotate = false;
        _moving = false;

        _heightCheck = false;

        _startVisual = false;
        _StopVisual = false;

        // MaterialIntantiate, DoRotate and StartVisual only arm their flags here; SetStartPosition
        // places the root and, through Moving, picks the first target; PlayerInterference takes
        // its first measurement.
        MaterialIntantiate();
        DoRotate();

        if(Random.Range(0, 20) > 15)
        {
            _annoyingToPlayer = true;
        }
        else
        {
            _annoyingToPlayer = false;
        }

        SetStartPosition();
        StartVisual();
        PlayerInterference();
    }

    void StartVisual()
    {
        if (_startVisual)
        {
            _startStopTime += Time.deltaTime;

            // Rises by 0.1 per second, so the fade-in takes 10 s; past 1 it is clamped and the
            // fade stops.
            _DustIntense = (_startStopTime * 0.1f);

            if (_DustIntense <= 1)
            {
                _particleMaterial.SetFloat("_OnOff", _DustIntense);
            }
            else
            {
                _DustIntense = 1;

                _particleMaterial.SetFloat("_OnOff", 1);

                _parentMovingMesh.transform.localScale = Vector3.one;

                _startVisual = false;
            }
        }
        else
        {
            _startStopTime = 0;
            _startVisual = true;
        }
    }
    public void StopVisual()
    {
        // Has effect only after the fade-in has finished; a call during the fade-in leaves this
        // devil as it is. The first effective call arms the fade-out and Update repeats it each
        // frame.
        if (!_startVisual)
        {
            if (_StopVisual)
            {
                _startStopTime += Time.deltaTime;

                // Falls from 1 by 0.1 per second, so the fade-out takes 10 s.
                _DustIntense = 1 - (_startStopTime * 0.1f);

                _particleMaterial.SetFloat("_OnOff", _DustIntense);

                if (_DustIntense <= 0.0f)
                {
                    _DustIntense = 0;

                    _particleMaterial.SetFloat("_OnOff", 0);


                    DustDevilEnded();
                    _StopVisual = false;
                }
            }
            else
            {
                _startStopTime = 0;
                _StopVisual = true;
            }
        }
    }

    void SetStartPosition()
    {
        Vector3 player = GameController.LocalPlayer.transform.position;

        // Non-annoying devils use 350; annoying ones keep the 100 set by Setup or DustDevilEnded.
        if (!_annoyingToPlayer)
        {
            _playerRange = 350;
        }

        float maxDistanceXPlus = player.x - _playerRange;
        float maxDistanceXMinus = player.x + _playerRange;

        float maxDistanceZPlus = player.z - _playerRange;
        float maxDistanceZMinus = player.z + _playerRange;

        float randomX = Random.Range(maxDistanceXPlus, maxDistanceXMinus);
        float randomZ = Random.Range(maxDistanceZPlus, maxDistanceZMinus);

        Vector3 startRaychecker = new Vector3(randomX, 400, randomZ);

        RaycastHit _HitInfo;
        // Casts from height 400 straight down for 350 units on the MAPMAGIC layer only, so ground
        // between y 50 and 400 is found.
        if (Physics.Raycast(startRaychecker, Vector3.down, out _HitInfo, 350f, 1 << Values.LayerValue.MAPMAGIC))
        {
            float _yPos = _HitInfo.point.y;

            _startTargetPos = new Vector3(startRaychecker.x, (_yPos -  0.5f), startRaychecker.z);

                // The first call after a reset positions the root itself; later calls only set the
                // wander target, drawing again while it lies within 20 units of the mesh.
                if (!_dustDevilPending)
                {
                    transform.position = _startTargetPos;

                    _dustDevilPending = true;
                }
                else
                {
                    _targetPos = _startTargetPos;

                    if (Vector3.Distance(_targetPos, _parentMovingMesh.transform.position) < 20)
                    {
                        SetStartPosition();
                    }
                }
            
        }
        else
        {
            // No ground hit: fall back to height 180, with no minimum-distance check.
            _startTargetPos = new Vector3(startRaychecker.x, 180, startRaychecker.z);

            if (!_dustDevilPending)
            {
                transform.position = _startTargetPos;

                _dustDevilPending = true;
            }
            else
            {
                _targetPos = _startTargetPos;
            }
        }

        // Arms the wander on the first call, re-entering this method to pick a target; otherwise
        // steps DoMove.
        Moving();
    }

    void DoRotate()
    {
        if (_rotate)
        {
            _bone1Go.transform.Rotate(_rotateSpeed, Space.Self);
            _bone2Go.transform.Rotate(_rotateSpeed, Space.Self);
            _bone3Go.transform.Rotate(_rotateSpeed, Space.Self);
            _bone4Go.transform.Rotate(_rotateSpeed, Space.Self);
        }
        else
        {
            _rotate = true;
        }
    }

    void Moving()
    {
        if (_moving)
        {
            DoMove();
        }
        else
        {
            _moving = true;
            SetStartPosition();
        }
    }

    void DoMove()
    {
        // Sampling alternates with steering: a point 5% of the way to the target is chosen, and
        // 0.5 s later the ground under it becomes the destination; on a miss the old destination
        // stays.
        if (_heightCheck)
        {
            _heightTime += Time.deltaTime;
            if (_heightTime > 0.5f)
            {

                RaycastHit _HitInfo;
                if (Physics.Raycast(new Vector3(_lerpTarget.x, (_lerpTarget.y + 50), _lerpTarget.z), Vector3.down, out _HitInfo, 200f, 1 << Values.LayerValue.MAPMAGIC))
                {
                    float _yPos = _HitInfo.point.y;

                    _destinationPlace = new Vector3(_lerpTarget.x, _yPos, _lerpTarget.z);
                }

                _heightCheck = false;
            }
        }
        else
        {
            _lerpTarget = Vector3.Lerp(_parentMovingMesh.transform.position, _targetPos, 0.05f);

            _heightTime = 0;
            _heightCheck = true;
        }

        // Speed is _DustIntense × _movingSpeed per second, so the devil is still while invisible;
        // intensity 0.5 at speed 4 gives 2 units per second.
        _parentMovingMesh.transform.position = Vector3.MoveTowards(_parentMovingMesh.transform.position, _destinationPlace, (_DustIntense * _movingSpeed) * Time.deltaTime);


        // Only horizontal distance counts; within 20 units a new target is drawn.
        distanceToDestination = Vector3.Distance(new Vector3(_parentMovingMesh.transform.position.x, 0, _parentMovingMesh.transform.position.z), new Vector3(_targetPos.x, 0, _targetPos.z));
        if (distanceToDestination < 20)
        {
            SetStartPosition();
        }

        Bone2Variation();
        Bone3Variation();
        Bone4Variation();
    }

    float distanceToDestination = 0;


    private Vector3 _lerpTarget;
    private Vector3 _destinationPlace;
    private bool _heightCheck = false;
    private float _heightTime = 0;


    /// <summary>
    /// Local x and y offsets for wobble targets come from this range; z keeps the bone's rest
    /// value.
    /// </summary>
    public Vector2 _bonesRange = new Vector2(-4f, 4f);
    public Vector2 _bonesVariationRange = new Vector2(0.02f, 0.05f);

    bool _bone1Variation = false;
    bool _bone2Variation = false;
    bool _bone3Variation = false;
    bool _bone4Variation = false;

    private Vector3 _bone1VariationTargetPosition;
    private Vector3 _bone2VariationTargetPosition;
    private Vector3 _bone3VariationTargetPosition;
    private Vector3 _bone4VariationTargetPosition;

    /// <summary>
    /// Shared by all bones: each new wobble target overwrites the per-frame step the other bones
    /// use.
    /// </summary>
    private float moveSpeed;

    void Bone1Variation()
    {
        if (_bone1Variation)
        {
            _bone1Go.transform.localPosition = Vector3.MoveTowards(_bone1Go.transform.localPosition, _bone1VariationTargetPosition, moveSpeed);

            if (_bone1Go.transform.localPosition == _bone1VariationTargetPosition)
            {
                _bone1Variation = false;
            }
        }
        else
        {
            float randomXDistance = Random.Range(_bonesRange.x, _bonesRange.y);
            float randomZDistance = Random.Range(_bonesRange.x, _bonesRange.y);

            moveSpeed = Random.Range(_bonesVariationRange.x, _bonesVariationRange.y);

            _bone1VariationTargetPosition = new Vector3(randomXDistance, randomZDistance, _bone1PosDefault.z);

            _bone1Variation = true;
        }
    }
    /// <summary>
    /// Moves toward the target by moveSpeed per frame; MoveTowards lands exactly on it, so the next
    /// call draws a new target and step.
    /// </summary>
    void Bone2Variation()
    {
        if (_bone2Variation)
        {
            _bone2Go.transform.localPosition = Vector3.MoveTowards(_bone2Go.transform.localPosition, _bone2VariationTargetPosition, moveSpeed);

            if (_bone2Go.transform.localPosition == _bone2VariationTargetPosition)
            {
                _bone2Variation = false;
            }
        }
        else
        {
            float randomXDistance = Random.Range(_bonesRange.x, _bonesRange.y);
            float randomZDistance = Random.Range(_bonesRange.x, _bonesRange.y);

            moveSpeed = Random.Range(_bonesVariationRange.x, _bonesVariationRange.y);

            _bone2VariationTargetPosition = new Vector3(randomXDistance, randomZDistance, _bone2PosDefault.z);

            _bone2Variation = true;
        }
    }
    void Bone3Variation()
    {
        if (_bone3Variation)
        {
            _bone3Go.transform.localPosition = Vector3.MoveTowards(_bone3Go.transform.localPosition, _bone3VariationTargetPosition, moveSpeed);

            if (_bone3Go.transform.localPosition == _bone3VariationTargetPosition)
            {
                _bone3Variation = false;
            }
        }
        else
        {
            float randomXDistance = Random.Range(_bonesRange.x, _bonesRange.y);
            float randomZDistance = Random.Range(_bonesRange.x, _bonesRange.y);

            moveSpeed = Random.Range(_bonesVariationRange.x, _bonesVariationRange.y);

            _bone3VariationTargetPosition = new Vector3(randomXDistance, randomZDistance, _bone3PosDefault.z);

            _bone3Variation = true;
        }
    }
    void Bone4Variation()
    {
        if (_bone4Variation)
        {
            _bone4Go.transform.localPosition = Vector3.MoveTowards(_bone4Go.transform.localPosition, _bone4VariationTargetPosition, moveSpeed);

            if (_bone4Go.transform.localPosition == _bone4VariationTargetPosition)
            {
                _bone4Variation = false;
            }
        }
        else
        {
            float randomXDistance = Random.Range(_bonesRange.x, _bonesRange.y);
            float randomZDistance = Random.Range(_bonesRange.x, _bonesRange.y);

            moveSpeed = Random.Range(_bonesVariationRange.x, _bonesVariationRange.y);

            _bone4VariationTargetPosition = new Vector3(randomXDistance, randomZDistance, _bone4PosDefault.z);

            _bone4Variation = true;
        }
    }

    bool _playerDistanceChecker = false;


    /// <summary>
    /// Horizontal distance measured at the start of each wait; also read by DustDevilsOperator.
    /// </summary>
    public float _distanceToPlayer = 0;
    float _playerInterferenceDelay = 0;
    float counter = 0;
    float _distanceDivideForDelay = 200;
    void PlayerInterference()
    {
        if (_playerDistanceChecker)
        {
            counter += Time.deltaTime;

            if (counter >= _playerInterferenceDelay)
            {


                // Reports only within the operator's push radius plus margin; the recursive call
                // takes a new measurement and starts the next wait.
                if (_distanceToPlayer <= (dustDevilsOperator._distanceToPush + dustDevilsOperator._marginAffectPlayer))
                {
                    dustDevilsOperator.WhoWantAffectPlayer(_parentMovingMesh);
                }


                _playerDistanceChecker = false;
                PlayerInterference();
            }

        }
        else
        {
            counter = 0;
            _distanceToPlayer = Vector3.Distance(GameController.LocalPlayer.transform.position, new Vector3(_parentMovingMesh.transform.position.x, GameController.LocalPlayer.transform.position.y, _parentMovingMesh.transform.position.z));
            // Wait is distance ÷ 200, clamped to 0.1–2 s: 50 units gives 0.25 s, 300 gives 1.5 s,
            // 1000 is capped at 2 s.
            _playerInterferenceDelay = _distanceToPlayer / _distanceDivideForDelay;

            _playerInterferenceDelay = Mathf.Clamp(_playerInterferenceDelay, 0.1f, 2.0f);


            // Beyond 150 units speed is distance ÷ 30, clamped to 4–15: 300 gives 10, 600 is
            // capped at 15.
            if (_distanceToPlayer > 150)
            {
                float clampedSpeed = _distanceToPlayer / 30;


                _movingSpeed = Mathf.Clamp(clampedSpeed, 4, 15);
            }
            else
            {
                _movingSpeed = 4;
            }

            _playerDistanceChecker = true;
        }
    }

    void DustDevilEnded()
    {


        // Returns root and mesh to the holder's origin and bones to their rest positions, clears
        // every state flag and hides the object; re-enabling runs OnEnable and Setup again.
        transform.localPosition = Vector3.zero;
        _parentMovingMesh.transform.localPosition = Vector3.zero;

        _particleMaterial.SetFloat("_OnOff", 0);

        _bone1Go.transform.localPosition = _bone1PosDefault;
        _bone2Go.transform.localPosition = _bone2PosDefault;
        _bone3Go.transform.localPosition = _bone3PosDefault;
        _bone4Go.transform.localPosition = _bone4PosDefault;
        _playerRange = 100;

        _dustDevilPending = false;
        _rotate = false;
        _moving = false;

        _heightCheck = false;

        _startVisual = false;
        _StopVisual = false;

        gameObject.SetActive(false); 
    }


    private int remap(int s, int a1, int a2, int b1, int b2)
    {
        return b1 + (s - a1) * (b2 - b1) / (a2 - a1);
    }

    public void SetQuality(WeatherQualityLevel qualityLevel)
    {
        int q = (int)qualityLevel;
        // For quality 0–4 this gives level 4 − q in integer arithmetic.
        int level = remap(q, 0, 4, 4, 0);

        // Main emitter gets 1000 − 120 × level, the others 50 − 10 × level: quality 0 gives 520
        // and 10, quality 4 gives 1000 and 50.
        particleEmitters[0].GetComponent<ParticleSystem>().emissionRate = 1000 - (120 * level);

        for (int i = 1; i < particleEmitters.Length; i++)
        {
            particleEmitters[i].GetComponent<ParticleSystem>().emissionRate = 50 - (10 * level);
        }
    }
}
