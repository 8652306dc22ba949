/*
 * Runs an aiming session on a probe launcher. Entering binds a camera brain to the timeline,
 * freezes the player under the launcher and opens the shutter. Leaving rewinds the timeline in
 * FixedUpdate and returns the cannon, turret and shutter with coroutines while back1, back2 and
 * back3 are set. Each send gives the next Explorer in the array the viewfinder's world position
 * and lowers count. The Explorer calls FinderReturn on arrival, which restores one probe 30 s
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using Evlemex.OpenCoop.DebugCommands;
using Evlemex.OpenCoop.EntityObject;
using Evlemex.OpenCoop.Networking;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.Playables;

/// <summary>
/// Probe launcher the player operates. Interact takes over the camera and player controls,
/// FixedUpdate aims, Update fires, and Escape hands control back. count is the probes in stock.
/// </summary>
public class OrbitalProbe : MonoBehaviour
{
    public bool hasAbility;
    public Text probeCount;
    /// <summary>
    /// Starts at 2, or 3 with hasAbility; SendProbe indexes explorers[count - 1], so the array
    /// needs at least that many Explorer children.
    /// </summary>
    private int count = 2;
    public bool aim;
    public GameObject cannon;
    public GameObject root360;
    public GameObject shutter;
    public CinemachineVirtualCamera startCamera; 
    public CinemachineVirtualCamera endingCamera;
    public PlayableDirector _playableDirector;
    public GameObject mainCamera;
    private bool camReverse = false;
    public Light viewfinder;
    private GameObject finder;
    private CharacterController playerControll;
    private Animator payerAnimator;
    private MouseLook mouseLook;
    private GameObject player;
    private Explorer[] explorers;
    private bool isReady = false;
    private CinemachineBrain brain;
    private Rigidbody _rb;
    /// <summary>
    /// Each flag is true while its return coroutine runs; the button hides its prompt while any is
    /// set.
    /// </summary>
    public bool back1 = false, back2 = false, back3 = false;
    private Coroutine openShuterRoutine, closeShuterRoutine;
    private int interactFrame = -1;
    
    private void Start()
    {
        transform.rotation = Quaternion.Euler(Vector3.zero);
        mainCamera = GameObject.FindWithTag("MainCamera");
        explorers = GetComponentsInChildren<Explorer>();
        // The finder is the viewfinder's first child; SendProbe detaches it and RefreshFinder puts
        // it back.
        finder = viewfinder.transform.GetChild(0).gameObject;
        _rb = GetComponent<Rigidbody>();
        if (hasAbility)
            count++;
        probeCount.text = count.ToString();
        isReady = true;
    }

    public void Interact(GameObject _player)
    {
        if (aim)
            return;

        // A new CinemachineBrain is added for each session, or the previous one is reused while it
        // is still reversing. It is destroyed when the reversed timeline reaches 0.
        if (camReverse)
            camReverse = false;
        else
            brain = mainCamera.AddComponent<CinemachineBrain>();
        // Input.GetButtonDown stays true for the whole frame, so recording the frame keeps a press
        // read in the same frame as Interact from also sending a probe in Update.
        interactFrame = Time.frameCount;
        
         foreach (var i in _playableDirector.playableAsset.outputs)
         {
             if(i.streamName != "Cinemachine Track")
                 continue;

             // A missing or destroyed binding converts to false through Unity's object bool, so
             // after the previous brain is destroyed the track is bound to the new one, while a
             // live binding is left as is.
             if (_playableDirector.GetGenericBinding(i.sourceObject) == false)
                 _playableDirector.SetGenericBinding(i.sourceObject, brain);
         }
      
        aim = true;
        // The timeline's start camera is moved to where the main camera is now.
        startCamera.transform.position = mainCamera.transform.position;
        _playableDirector.gameObject.SetActive(true);
        _playableDirector.Play();
        probeCount.transform.parent.gameObject.SetActive(true);

        // Only the first player passed in is cached; later calls reuse its components whatever
        // argument they get.
        if (player == null)
        {
            player = _player;
            playerControll = player.GetComponent<CharacterController>();
            payerAnimator = player.GetComponentInChildren<Animator>();
            mouseLook = player.GetComponentInChildren<MouseLook>();
        }

        playerControll.enabled = false;
        payerAnimator.enabled = false;
        mouseLook.enabled = false;
        // Parented to the launcher for the session; Escape unparents it.
        player.transform.SetParent(transform);

        // The light's range starts at 300, and FixedUpdate widens it by 50 per second until it
        // reaches 500, about 4 s.
        viewfinder.range = 300;
        viewfinder.enabled = true;
        _rb.isKinematic = true;
        // Stopping a running close also means back3 must be cleared here, since the stopped
        // coroutine won't reach its own reset.
        if (closeShuterRoutine != null)
            StopCoroutine(closeShuterRoutine);
        back3 = false;
        openShuterRoutine = StartCoroutine(OpenShuter());
    }
    private void Update()
    {
        if (aim && Time.frameCount != interactFrame)
        {
            if (Input.GetButtonDown("Interact"))
            {
                SendProbe();
            }
            else if (Input.GetButtonDown("Cancel"))
            {
                Escape();
            }
        }
    }
    private void FixedUpdate()
    {
        if (aim)
        {
            SetDirection();

            if (viewfinder.range < 500)
                viewfinder.range += Time.deltaTime * 50;
        }

        if (camReverse)
        {
            // Rewinds the timeline by one physics step per call; Evaluate applies the new time
            // because the director is paused.
            double time = _playableDirector.time - Time.deltaTime;
            if (time < 0)
                time = 0;
            _playableDirector.time = time;
            _playableDirector.Evaluate();
            // The exact comparison works because time is clamped to 0 above.
            if (time == 0)
            {
                camReverse = false;
                _playableDirector.gameObject.SetActive(false);
                // Removing the brain ends this session's camera control; the main camera returns
                // to its local rest pose.
                Destroy(brain);
                mainCamera.transform.localPosition = Vector3.zero;
                mainCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }

    private void SetDirection()
    {
        if (Input.GetAxis("RJoyX") != 0f)
        {
            // RJoyX yaws the turret directly, with no limit.
            root360.transform.Rotate(Vector3.up * Input.GetAxis("RJoyX"));
        }

        if (Input.GetAxis("RJoyY") != 0f)
        {
            // Pitch is only applied inside 10 to 80 degrees; a step that crosses a bound is
            // snapped back on the next call, e.g. 79.5 plus 1 gives 80.5, which the next call sets
            // to 79.99.
            if (cannon.transform.localEulerAngles.y is >= 10f and <= 80f)
            {
                cannon.transform.Rotate(Vector3.up * Input.GetAxis("RJoyY"));
            }
            else if (cannon.transform.localEulerAngles.y < 10f)
            {
                cannon.transform.localEulerAngles = new Vector3(0f, 10.99f, 0f);
            }
            else if (cannon.transform.localEulerAngles.y > 80f)
            {
                cannon.transform.localEulerAngles = new Vector3(0f, 79.99f, 0f);
            }

            // The viewfinder slides along x with pitch input, 5 units per unit of input, and is
            // held between -1200 and -300 the same way, snapped to -300.1 or -1199.99 at y 340.
            if (viewfinder.transform.localPosition.x < -300 &&
                viewfinder.transform.localPosition.x > -1200)
            {
                viewfinder.transform.Translate(Vector3.right * (-Input.GetAxis("RJoyY") * 5));
            }
            else if (viewfinder.transform.localPosition.x > -300)
            {
                viewfinder.transform.localPosition = new Vector3(-300.1f, 340f, 0f);
            }
            else if (viewfinder.transform.localPosition.x < -1200)
            {
                viewfinder.transform.localPosition = new Vector3(-1199.99f, 340f, 0f);
            }
        }
    }

    private void SendProbe()
    {
        // isReady blocks sends for the 1 s until RefreshFinder, and count 0 blocks until a probe
        // returns.
        if (isReady && count > 0)
        {
            isReady = false;
            // With count 2, the first send uses explorers[1] and the second explorers[0]; a return
            // raises count, so the last-used slot is used again.
            explorers[count-1].StartFalcon(viewfinder.gameObject.transform.position, this);
            // Detached, the finder stays where the viewfinder was at send time and is shown for a
            // second.
            finder.transform.parent = null;
            finder.SetActive(true);
            count--;
            probeCount.color = Color.red;
            probeCount.text = count.ToString();
            Invoke(nameof(RefreshFinder), 1f);
        }
    }

    private void RefreshFinder()
    {
        isReady = true;
        probeCount.color = Color.white;
        finder.SetActive(false);
        finder.transform.parent = viewfinder.gameObject.transform;
        finder.transform.localPosition = new Vector3(0f,0f,370f);
    }

    /// <summary>
    /// Started by an arriving Explorer on itself; WaitForSecondsRealtime ignores Time.timeScale, so
    /// the probe is restocked 30 unscaled seconds after arrival.
    /// </summary>
    public IEnumerator FinderReturn()
    {
        yield return new WaitForSecondsRealtime(30f);
        count++;
        probeCount.text = count.ToString();
    }

    private void Escape()
    {
        if (openShuterRoutine != null)
            StopCoroutine(openShuterRoutine);
        StartCoroutine(BackToIdle());
        StartCoroutine(BackToIdle2());
        closeShuterRoutine = StartCoroutine(CloseShuter());
        probeCount.transform.parent.gameObject.SetActive(false);
        aim = false;
        // FixedUpdate now rewinds the timeline from its current time to 0.
        camReverse = true;
        playerControll.enabled = true;
        payerAnimator.enabled = true;
        player.transform.SetParent(null);
        mouseLook.enabled = true;
        viewfinder.enabled = false;
        _rb.isKinematic = false;
        // Pause keeps the director's current time, which the rewind starts from.
        _playableDirector.Pause();
    }

    IEnumerator BackToIdle()
    {
        back1 = true;
        // Turns the cannon back 0.5 degrees per frame until its angle is at most 1; from 80 that
        // takes 158 frames.
        while (cannon.transform.localEulerAngles.y > 1f)
        {
            cannon.transform.Rotate(Vector3.up * -0.5f);
            yield return null;
        }
        back1 = false;
    }

    IEnumerator BackToIdle2()
    {
        back2 = true;
        // Returns the turret the short way: angles in (0, 180) turn down to 1 or less, the rest
        // turn up to 359 or more, e.g. 270 takes 178 frames.
        if (root360.transform.localEulerAngles.y > 0 && root360.transform.localEulerAngles.y < 180f)
        {
            while (root360.transform.localEulerAngles.y > 1f)
            {
                root360.transform.Rotate(Vector3.up * -0.5f);
                yield return null;
            }
        }
        else
        {
            while (root360.transform.localEulerAngles.y < 359f)
            {
                root360.transform.Rotate(Vector3.up * 0.5f);
                yield return null;
            }
        }
        back2 = false;
    }

    IEnumerator OpenShuter()
    {
        // Opens by turning up to 359 degrees at 0.5 per frame; Escape stops it if it is still
        // running.
        while (shutter.transform.localEulerAngles.y < 359f)
        {
            shutter.transform.Rotate(Vector3.up * 0.5f);
            yield return null;
        }
    }

    IEnumerator CloseShuter()
    {
        back3 = true;
        // Closes by turning back down to 270 degrees or less.
        while (shutter.transform.localEulerAngles.y > 270f)
        {
            shutter.transform.Rotate(Vector3.up * -0.5f);
            yield return null;
        }
        back3 = false;
    }
}
