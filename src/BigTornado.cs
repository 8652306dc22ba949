/*
 * Runs one tornado weather event near the local player. TornadoStarting places it at a random
 * spot, picks a wander target and begins a ten-second prestage, then Update fades the material,
 * the flies scale and the audio in or out. While moving, Update alternates a measuring frame with
 * a wait that grows with player distance, then decides on pushing the player and on a new target.
 * The push is added every frame through the character controller while playerPush holds. A
 * finished fade-out deactivates the object, which resets the static settings.
 */
using UnityEngine;
using Freeplay.Data;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.GameSettings;
using UltimateSurvival;
using UltimateSurvivalMod;

public class BigTornado : MonoBehaviour, IWeather
{
    /// <summary>
    /// Global switch checked before pushing the player; OnDisable, OnDestroy and OnApplicationQuit
    /// set it back to true.
    /// </summary>
    public static bool affectPlayer = true;
    /// <summary>
    /// Scales the crouch, airborne and standing push factors; the same three callbacks reset it to
    /// 1.
    /// </summary>
    public static float affectPower = 1f;

    /// <summary>
    /// Layer mask passed to every ground raycast in this class.
    /// </summary>
    private const int groundLayer = 4194304;

    [SerializeField] private AudioSource audioSource;
    /// <summary>
    /// Children 1, 0 and 2 of this transform, cached by Init.
    /// </summary>
    private GameObject mesh, particleGo, fliesPar;
    /// <summary>
    /// Applied each frame without deltaTime, so spin speed follows frame rate.
    /// </summary>
    private Vector3 rotateSpeed = new Vector3(0, 20, 0);

    public Material partMaterial;
    /// <summary>
    /// Half-width of the square around the player in which start and target points are drawn.
    /// </summary>
    private float playerRange = 300;
    /// <summary>
    /// Becomes enablingCounter as 30 × 0.0011 = 0.033, so a fade takes about 1 / 0.033 ≈ 30
    /// seconds.
    /// </summary>
    private float enablingTime = 30;
    private float movingSpeed = 5;
    /// <summary>
    /// Player distance is divided by this to get the wait between movement checks.
    /// </summary>
    private float waitDiv = 300;

    /// <summary>
    /// Beyond this distance the player is not pushed; DifficultLevel can shrink it.
    /// </summary>
    private float pushRange = 250;
    private float pushForceMultipler = 0.02f;

    private bool prestage, visible, unvisible, createTornado, rotate, tornadoMoving, tornadoMovingChecker, playerPush, fliesCreator;
    private float timeStart, timeNow, startVariable, finishVariable, enablingCounter, visibility;
    private float torMovTimeStart, torMovTimeNow;
    /// <summary>
    /// Horizontal distance to the current target, updated on each measuring frame.
    /// </summary>
    public float distanceToTarget;
    private float angle, torMovDistTime;
    private Vector3 tornadoTargetPosition, angler;
    private Vector3 pushDirection;
    private Vector3 tornadoStartPosition;
    private float crouchForce;
    /// <summary>
    /// Horizontal distance to the local player, measured at the tornado's height on each measuring
    /// frame; it drives both the push decision and its strength.
    /// </summary>
    public float distance;
    public Vector3 pushForce;

    private void Start()
    {
        // Adjusts push strength and range once, before any event starts.
        DifficultLevel();
    }

    private bool isInit;
    
    /// <summary>
    /// Expects at least three children in the order particles, mesh, flies; the public entry points
    /// call this first if it has not run.
    /// </summary>
    private void Init()
    {
        mesh   = transform.GetChild(1).gameObject;
        particleGo = transform.GetChild(0).gameObject;
        fliesPar = transform.GetChild(2).gameObject;
        isInit = true;
    }
    
    [ContextMenu("Start Tornado")]
    public void TornadoStarting()
    {
        if (!isInit)
        {
            Init();
        }
        // New event: place it, set a target (Moving also sets tornadoMoving), start spinning and
        // enter the prestage with createTornado true.
        if (!createTornado)
        {
            StartPosition();
            Moving();
            rotate = true;
            StartTornado(true);
            SetQuality((QualityController.WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);
            // Audio starts silent and looping; Update raises the volume along with visibility.
            this.audioSource.clip = MonoSingleton<SoundManager>.Instance.weatherClips[1];
            this.audioSource.volume = 0f;
            this.audioSource.loop = true;
            this.audioSource.Play();
        }
        else
        {
            // On a running tornado this only starts a fade-out, and only once it is fully shown.
            if(visibility >= 1)
            StartTornado(false);
        }
    }

    [ContextMenu("Stop Tornado")]
    public void StopTornado()
    {
        // Skips the prestage and fades straight from 1 to 0 at whatever rate enablingCounter
        // already holds; with createTornado false the end of the fade tears everything down.
        timeStart = 0; startVariable = 1; finishVariable = 0;
        visible = true; unvisible = true;
        createTornado = false;
    }

    private void Update()
    {
        // Nothing runs until Init has cached the children.
        if (!isInit)
        {
            return;
        }
        // Prestage: particles show at once, and the fade begins 10 seconds later.
        if (prestage)
        {
            particleGo.SetActive(true);
            timeStart += Time.deltaTime;
            if (timeStart > 10)
            {
                prestage = false;
                MakeVisible();
            }
            
        }
        
        if (visible)
        {
            timeStart += Time.deltaTime;
            // Volume is set before visibility is recomputed, so it trails the visual fade by one
            // frame.
            audioSource.volume = visibility;
            // Fade progress is timeStart × enablingCounter; after 15 s, 15 × 0.033 ≈ 0.5, so
            // visibility is about halfway.
            visibility = Mathf.Lerp(startVariable, finishVariable, timeStart * enablingCounter);
            fliesPar.transform.localScale = new Vector3(visibility, visibility, visibility);
            partMaterial.SetFloat("_OnOff", visibility);
            if ((timeStart * enablingCounter) > 1)
            {
                partMaterial.SetFloat("_OnOff", finishVariable);
                fliesPar.transform.localScale = new Vector3(finishVariable, finishVariable, finishVariable);

                // End of a fade-out: FliesSpawn(false) deactivates this whole object; after a
                // fade-in only the flies are switched on.
                if (!createTornado)
                {
                    particleGo.SetActive(false);
                    rotate = false;
                    tornadoMoving = false;
                    FliesSpawn(false);
                    this.audioSource.loop = false;
                    this.audioSource.Stop();
                }
                else
                {
                    FliesSpawn(true);
                }

                visible = false;
            }
        }

        if (rotate) { mesh.transform.Rotate(rotateSpeed, Space.Self); }

        // Movement halts while the time scale is zero, and the player push is switched off in that
        // case.
        if(tornadoMoving && Time.timeScale != 0)
        {
            transform.position = Vector3.MoveTowards(transform.position, tornadoTargetPosition, movingSpeed * Time.deltaTime);

            // After a measuring frame, wait torMovDistTime before acting on its numbers.
            if (tornadoMovingChecker)
            {
                torMovTimeNow = Time.time;

                if ((torMovTimeNow- torMovTimeStart) > torMovDistTime)
                {
            
                    // The push is re-evaluated only within pushRange + 50: inside pushRange it
                    // turns on, in the 50-unit band beyond it turns off, and farther away it keeps
                    // its last state.
                    if (distance < pushRange+50)
                    {
                        if (distance < pushRange)
                        {
                            ForceToPlayer(true);
                        }
                        else
                        {
                            ForceToPlayer(false);
                        }
                        
                    }
                   
                    // Within 50 units of the target a new target is chosen.
                    if (distanceToTarget < 50)
                    {
                        Moving();
                    }
                    tornadoMovingChecker = false;
                }
            }
            else
            {
                // Measuring frame: snap to ground, measure target and player distances, set the
                // wait and the speed.
                RayCheckGround();
                distanceToTarget = (Vector3.Distance((new Vector3(transform.transform.position.x, 0, transform.transform.position.z)), (new Vector3(tornadoTargetPosition.x, 0, tornadoTargetPosition.z))));
                torMovTimeStart = Time.time;
                Vector3 player = new Vector3(GameController.LocalPlayer.transform.position.x, transform.position.y, GameController.LocalPlayer.transform.position.z);
                distance = (Vector3.Distance(transform.position, player));
                // 600 units gives 600 / 300 = 2 s; 15 units gives 0.05, raised to 0.1 s; anything
                // past 900 units caps at 3 s.
                torMovDistTime = Mathf.Clamp((distance / waitDiv), 0.1f, 3f);
                tornadoMovingChecker = true;

                // Far tornadoes move faster: 450 units gives 450 / 50 = 9; 1000 would give 20,
                // capped at 15.
                if (distance > 300)
                {
                    float moveSpeed = (distance / 50);
                    movingSpeed = Mathf.Clamp(moveSpeed, 5f, 15f);
                }
                else
                {
                    movingSpeed = 5;
                }
            }
        }
        else if(Time.timeScale == 0)
        {
            ForceToPlayer(false);
        }

        if (playerPush && affectPlayer)
        {
            // Pushes only when PlayerState1 is 0 and WeatherSafe is off, and the player is outside
            // any area or in one that is susceptible to weather or has an OutpostInsideArea
            // component.
            if ((int)GameControllerSecond.Instance.PlayerState1 == 0 && !GameControllerSecond.Instance.WeatherSafe  && (!GameControllerSecond.Instance.InsideAreaController.PlayerInArea() || GameControllerSecond.Instance.InsideAreaController.CurrentArea.SusceptibleToWeatherEffects() || (bool)GameControllerSecond.Instance.InsideAreaController.CurrentArea.GetComponent<OutpostInsideArea>()))
            {
                if (GameControllerSecond.MasterChangePanel != null)
                {
                    // With a MasterChangePanel present, the push waits while the pause menu or
                    // touchscreen panel is open; otherwise the panel is cancelled at once.
                    if (GameControllerSecond.Instance.PauseMenuManager.IsActive || MonoSingleton<PlayerTouchscreen>.Instance.opened)
                        return;
                    GameControllerSecond.MasterChangePanel.InstantCancel();
                }

                // Lerp(0, 6, 0.9) gives 5.4 when crouching, 0.48 applies in the air and Lerp(0,
                // 10, 0.9) gives 9 when standing, each times affectPower.
                if (GameController.LocalPlayer.Crouch.Active)
                {
                    crouchForce = UnityEngine.Mathf.Lerp(0.0f, 6f, 0.9f) * affectPower;
                }
                else if (GameController.LocalPlayer.Jump.Active || !GameController.LocalPlayer.IsGrounded.Get())
                {
                    crouchForce = 0.48f * affectPower;
                }
                else
                {
                    crouchForce = UnityEngine.Mathf.Lerp(0.0f, 10f, 0.9f) * affectPower;
                }

                // Strength falls to zero at pushRange: with multiplier 0.02, visibility 1,
                // pushRange 250, distance 150 and standing factor 9, it is 0.02 × 100 × 9 = 18
                // times deltaTime along pushDirection.
                pushForce = pushDirection * pushForceMultipler * visibility * Mathf.Abs(pushRange - distance) * crouchForce * Time.deltaTime;
                GameControllerSecond.CCDriven.addNewMoveOffset(pushForce);
            }
        }
    }

    private void RayCheckGround()
    {
        RaycastHit groundHit;
        // Casts from height 300 down 250 units, so only ground between heights 50 and 300 is
        // found; on a miss the height stays unchanged.
        if (Physics.Raycast(new Vector3(mesh.transform.position.x, 300, mesh.transform.position.z), Vector3.down, out groundHit, 250, groundLayer))
        {
            float targetH = groundHit.point.y;
            transform.position = new Vector3(transform.position.x, targetH, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        }
    }

    /// <summary>
    /// Shared by fade-in (true) and fade-out (false): either way it restarts the 10-second prestage
    /// and sets the fade rate.
    /// </summary>
    public void StartTornado(bool state)
    {
        if (!isInit)
        {
            Init();
        }
        visible = false;
        prestage =false;
        enablingCounter = enablingTime * 0.0011f;
        createTornado = state;
        timeStart = 0;
        prestage = true;
    }


    /// <summary>
    /// Puts the tornado straight into its fully shown, spinning and moving state at a new random
    /// spot, with no prestage or fade and without starting the audio.
    /// </summary>
    public void TornadoPending()
    {
        if (!isInit)
        {
            Init();
        }
        SetQuality((QualityController.WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);
        visibility = 1;
        enablingCounter = enablingTime * 0.0011f;
        createTornado = true;
        StartPosition();
        Moving();
        rotate = true;
        tornadoMoving = true;
        partMaterial.SetFloat("_OnOff", 1f);
        particleGo.SetActive(true);
        fliesPar.transform.localScale = new Vector3(1f, 1f, 1f);
        
        FliesSpawn(true);
    }

    /// <summary>
    /// Called when the prestage ends; createTornado picks the fade direction, 0→1 or 1→0.
    /// </summary>
    private void MakeVisible()
    {
        timeStart = 0;
        if (createTornado)
        {
            startVariable = 0; finishVariable = 1;
            visible = true;
        }
        else
        {
            startVariable = 1; finishVariable = 0;
            visible = true;
        }
    }

    private void StartPosition()
    {
        // The start point is uniform in a 600 × 600 square centred on the player.
        Vector3 player = GameController.LocalPlayer.transform.position;

        float xMin = player.x - playerRange;
        float xMax = player.x + playerRange;
        float zMin = player.z - playerRange; ;
        float zMax = player.z + playerRange;
        
        float randomizeX = Random.Range(xMin, xMax);
        float randomizeZ = Random.Range(zMin, zMax);

        tornadoStartPosition = new Vector3(randomizeX, 300, randomizeZ);

        RaycastHit groundHit;
        // Ray from height 300 down 200 units; if no ground is hit the tornado starts at height
        // 180.
        if (Physics.Raycast(tornadoStartPosition, Vector3.down, out groundHit, 200, groundLayer))
        {
            float targetH = groundHit.point.y;
            tornadoStartPosition = new Vector3(tornadoStartPosition.x, targetH, tornadoStartPosition.z);
        }
        else
        {
            tornadoStartPosition = new Vector3(tornadoStartPosition.x, 180, tornadoStartPosition.z);
        }

        transform.position = tornadoStartPosition;
    }

    /// <summary>
    /// Picks the next wander target in the same square around the player's current position and
    /// sets tornadoMoving.
    /// </summary>
    private void Moving()
    {
        Vector3 player = GameController.LocalPlayer.transform.position;

        float xMin = player.x - playerRange;
        float xMax = player.x + playerRange;
        float zMin = player.z - playerRange; ;
        float zMax = player.z + playerRange;

        float randomizeX = Random.Range(xMin, xMax);
        float randomizeZ = Random.Range(zMin, zMax);

        tornadoTargetPosition = new Vector3(randomizeX, 300, randomizeZ);

        RaycastHit groundHit;
        // Uses a longer ray than StartPosition; on a miss the target keeps height 300.
        if (Physics.Raycast(tornadoTargetPosition, Vector3.down, out groundHit, 250, groundLayer))
        {
            float targetH = groundHit.point.y;
            tornadoTargetPosition = new Vector3(tornadoTargetPosition.x, targetH, tornadoTargetPosition.z);
        }
        else
        {
            tornadoTargetPosition = new Vector3(tornadoTargetPosition.x, tornadoTargetPosition.y, tornadoTargetPosition.z);
        }

        tornadoMoving = true;
    }

    /// <summary>
    /// The direction is computed once per check and reused by every push frame until the next
    /// check.
    /// </summary>
    private void ForceToPlayer(bool state)
    {
        if (state)
        {
            // Unit vector from tornado to player.
            angler = GameController.LocalPlayer.transform.position - transform.position;
            angler = angler.normalized;
            // A sideways horizontal perpendicular with a small upward part, pulled 20% toward the
            // tornado; for a player due +x at equal height, (0, 0.1, -1) blended with (-1, 0, 0)
            // gives (-0.2, 0.08, -0.8).
            Vector3 rotateAngle = new Vector3(angler.z, Mathf.Abs((angler.z + angler.x) * 0.1f), angler.x * -1f);
            pushDirection = Vector3.Lerp(rotateAngle, angler * -1f, 0.2f);
            playerPush = true;
        }
        else
        {
            playerPush = false;
        }
    }

    private void FliesSpawn(bool create)
    {
        if (create)
        {          
            transform.GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            // Hiding the flies also deactivates this tornado, which fires OnDisable.
            transform.GetChild(2).gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }
    
    private void OnDisable()
    {
        // Material and static defaults are restored whenever the object is disabled.
        this.partMaterial.SetFloat("_OnOff", 0.0f);
        BigTornado.affectPlayer = true;
        BigTornado.affectPower = 1f;
    }

    private void OnApplicationQuit()
    {
        this.partMaterial.SetFloat("_OnOff", 0.0f);
        BigTornado.affectPlayer = true;
        BigTornado.affectPower = 1f;
    }

    private void OnDestroy()
    {
        BigTornado.affectPlayer = true;
        BigTornado.affectPower = 1f;
    }

    /// <summary>
    /// Integer linear remap whose division truncates; with the ranges used below it reduces to 4 −
    /// s.
    /// </summary>
    private int remap(int s, int a1, int a2, int b1, int b2)
    {
        return b1 + (s - a1) * (b2 - b1) / (a2 - a1);
    }

    public void SetQuality(QualityController.WeatherQualityLevel qualityLevel) {
        int level = (int)qualityLevel;
        int invertedLevel = this.remap(level, 0, 4, 4, 0);
        if (qualityLevel == QualityController.WeatherQualityLevel.FANTASTIC)
        {
            this.particleGo.transform.GetComponent<ParticleSystem>().emissionRate = 100f;
            for (int i = 0; i < this.particleGo.transform.childCount; i++)
            {
                this.particleGo.transform.GetChild(i).transform.GetComponent<ParticleSystem>().emissionRate = 100f;
            }
        }
        else
        {
            // At level 2 the inverted level is 2, so the root rate is 200 / 3 = 66; child i gets
            // 10 × (4 − i + 1 + level), so child 0 gets 70 and child 4 gets 30.
            this.particleGo.transform.GetComponent<ParticleSystem>().emissionRate = 200 / (invertedLevel + 1);
            for (int i = 0; i < this.particleGo.transform.childCount; i++)
            {
                int j = this.remap(i, 0, 4, 4, 0);
                this.particleGo.transform.GetChild(i).transform.GetComponent<ParticleSystem>().emissionRate = 10 * (j + 1 + level);
            }
        }
        // Toggling leaves particleGo active whatever its earlier state.
        this.particleGo.SetActive(false);
        this.particleGo.SetActive(true);
    }

    private void DifficultLevel()
    {
        // diffLvl is 2 minus the difficulty setting, floored at 0; any setting of 2 or more keeps
        // the defaults.
        int diffLvl = Mathf.Clamp((2 - FreeplayStartConditions.DIFFICULTY_LEVEL), 0, 10);

        if (diffLvl != 0)
        {
            // From the default 0.02, diffLvl 1 gives 0.02 + 0.12 − 0.04 = 0.10, diffLvl 2 gives
            // 0.08 and diffLvl 3 gives 0.06.
            pushForceMultipler = Mathf.Clamp(pushForceMultipler + (0.12f - (pushForceMultipler * (diffLvl+1))), 0.02f, 0.2f);
            // Range shrinks by 50 per level: 200, 150, 100, then 50 from level 4 on.
            pushRange = Mathf.Clamp(pushRange - (50 * diffLvl), 50, 250);

        }
    }

}
