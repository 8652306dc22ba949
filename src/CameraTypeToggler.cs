/*
 * Switches the local player's view between first-person and third-person modes, and drives the
 * field of view (FOV) and scroll zoom. A switch reparents the world camera under the chosen rig
 * and swaps which meshes and objects are shown. It also sets the near clip plane, HUD, crosshair,
 * rover sonar stencils, crane camera and culling layers, then raises the static OnCameraChange
 * event. FOV changes ease through one coroutine that writes the same value to the world, tool and
 * UI cameras. Awake finds the third-person rig and subscribes to scroll changes, and Start caches
 * MouseLook, which the switching methods rely on afterwards.
 */
using System.Collections;
using Mirror;
using Evlemex.OccupyMars.Cameras;
using Evlemex.OccupyMars.Controllers.Devices.Usable;
using Evlemex.OccupyMars.GameSettings;
using GameSettings = Evlemex.OccupyMars.GameSettings;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine.Serialization;

public class CameraTypeToggler : MonoBehaviour
{
    /// <summary>
    /// Not serialized, so it starts unset and Awake fills it with the first child of the scene
    /// object named "TPPRoot".
    /// </summary>
    private GameObject tPPCamera;
    public FollowPosition FollowPosition
    {
        get
        {
            return followPosition;
        }
    }
    /// <summary>
    /// Orbit script on that same child, cached in Awake for the public getter.
    /// </summary>
    private ThirdPersonOrbitCamMod tPPCameraScript;
    [SerializeField]
    private GameObject fPPCamera;
    [SerializeField]
    private MouseLook fPPCameraMouseLook;
    public MouseLook FPPCameraMouseLook
    {
        get
        {
            return fPPCameraMouseLook;
        }
    }
    public GameObject TPPCamera
    {
        get
        {
            return tPPCamera;
        }
    }
    public GameObject FPPCamera
    {
        get
        {
            return fPPCamera;
        }
    }
    public ThirdPersonOrbitCamMod TPPCameraScript
    {
        get
        {
            return tPPCameraScript;
        }
    }

    private HelmetGUI helmetGUI;

    public Hotbar hotbar;

    public enum CameraType { FPP, TPP };


    /// <summary>
    /// Current mode, and ChangeCameraForce switches to the opposite of whatever this holds when it
    /// is called.
    /// </summary>
    public CameraType cameraType;
    [HideInInspector]
    public MouseLook mouseLook;

    public SkinnedMeshRenderer[] TPPMesh;
    public SkinnedMeshRenderer[] FPPMesh;
    [SerializeField]
    private GameObject[] TPPObjects;
    [SerializeField]
    private GameObject[] FPPObjects;

    public bool canChangeCamera;

    [Header("Change FP Rendering")]
    public SkinnedMeshRenderer playerMaleMesh;
    public SkinnedMeshRenderer playerFemaleMesh;
    public Camera toolCamera;
    public Camera worldCamera;
    /// <summary>
    /// Layers OR-ed into the world camera's culling mask in third person and cleared again in first
    /// person.
    /// </summary>
    public LayerMask TPPAdditionalLayers;
    public bool canScroll = true;
    
    /// <summary>
    /// Zoom degrees added per scroll step before scaling by the first-person mouse sensitivity
    /// setting.
    /// </summary>
    [SerializeField] private float zoomScrollSpeed = 40f;
    [SerializeField] private float zoomScrollLerpSpeed = 7f;
    
    [FormerlySerializedAs("FOVZoomLerpSpeed")] [SerializeField] private float FovLerpSpeed = 7f;
    [SerializeField] private float maxZoom = 30f;
    
    /// <summary>
    /// FOV the easing coroutine moves toward; it is read once when the coroutine starts.
    /// </summary>
    private float targetFov;
    /// <summary>
    /// Handle of the running easing coroutine, or null when none runs, so only one easing runs at a
    /// time.
    /// </summary>
    private Coroutine FovCoroutine;

    [SerializeField]
    private GameObject airEscapeHelmetTPP;
    [SerializeField]
    private GameObject airEscapeHelmetFPP;

    [SerializeField]
    private FollowPosition followPosition;

    public delegate void CameraChangeEvent(CameraType _typ);
    /// <summary>
    /// Static, so listeners hear changes from every instance, and it is raised with the new mode
    /// after each switch.
    /// </summary>
    public static event CameraChangeEvent OnCameraChange;
    [SerializeField]
    private float minZoom;
    /// <summary>
    /// Degrees subtracted from the settings FOV, clamped to minZoom..maxZoom; 0 means no zoom.
    /// </summary>
    private float targetZoom;

    /// <summary>
    /// Locates the rig and HUD before other scripts' Start runs; when both branches run, the later
    /// near clip of 0.1 is what remains.
    /// </summary>
    private void Awake()
    {
        if (!tPPCamera)
        {
            Transform camera = GameObject.Find("TPPRoot").transform.GetChild(0);
            tPPCamera = camera.gameObject;
            tPPCameraScript = camera.GetComponent<ThirdPersonOrbitCamMod>();
            worldCamera.nearClipPlane = 0.3f;
        }
        if (!helmetGUI)
        {
            helmetGUI = GameControllerSecond.helmetGUI;
            worldCamera.nearClipPlane = 0.1f;
        }
        canChangeCamera = true;
        GameController.LocalPlayer.ScrollValue.AddChangeListener(zoomByScrollValue);
    }

    private void Start()
    {
        mouseLook = MouseLook.Instance;
        targetFov = GameSettings.Values.Game.FOV;
        ChangePlayerHandsShader(cameraType);

        // Settings FOV changes are applied instantly through SetFov, without easing or the current
        // zoom offset, and OnDestroy removes this handler.
        GameSettings.Game.OnFovChanged += SetFov;
    }

    private void OnDestroy()
    {
        GameSettings.Game.OnFovChanged -= SetFov;
    }

    /// <summary>
    /// Re-applies the current mode: flipping cameraType first means ChangeCameraForce flips it
    /// back, so FPP stays FPP but its setup runs again. If changeCamera's guard refuses, cameraType
    /// remains flipped without any view change.
    /// </summary>
    public void backCameraInCurrentMode()
    {
        if (cameraType == CameraType.FPP) cameraType = CameraType.TPP;
        else cameraType = CameraType.FPP;
        changeCamera();
    }

    /// <summary>
    /// Performs the switch without checking canChangeCamera or the player's lie and sit states;
    /// changeCamera is the guarded entry point.
    /// </summary>
    public void ChangeCameraForce()
    {
        if (cameraType == CameraType.FPP)
        {
            StopFOVCoroutine();
            ToggleMeshes(false);

            // The orbit camera starts from an identity rotation when the restricted usable device
            // asks for it, otherwise from the first-person view.
            if (UsableControllerDevice.InstanceRestricted != null && UsableControllerDevice.InstanceRestricted.IdentityStartRotation)
            {
                tPPCamera.GetComponent<ThirdPersonOrbitCamMod>().FromIdentity();
            }
            else
            {
                tPPCamera.GetComponent<ThirdPersonOrbitCamMod>().FromFPP();
            }

            tPPCamera.SetActive(true);
            // Reparenting then zeroing the local transform puts the world camera exactly at the
            // rig's origin, whatever offset it had before.
            worldCamera.gameObject.transform.parent = tPPCamera.transform;
            RefreshPosition();
            worldCamera.nearClipPlane = 0.3f;
            foreach (GameObject obj in helmetGUI.additionalObjHUD)
            {
                obj.SetActive(false);
            }

            cameraType = CameraType.TPP;
            mouseLook.CameraChange(CameraType.TPP);

            // In a vehicle, third person moves the rover's miner sonar stencil from the rover
            // panel to the world camera, and the else branch moves it back.
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
            {
                BaseVehicleEnabler vehicle = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().CurrentVehicleEnabler;
                if (vehicle is RoverEnabler)
                {
                    if(GameControllerSecond.Instance.MapMagicObject)
                    {
                        GameControllerSecond.Instance.MapMagicObject.ChangeSonarMaterial(true);
                    }

                    (vehicle as RoverEnabler).RoverPanelController.ToggleMinerSonarOperatorStencil(false);

                    GameController.WorldCamera.GetComponent<WorldCamera>().ToggleMinerSonarOperatorStencil(true);

                }

                // Clean raycast on change camera
                var data = GameController.LocalPlayer.RaycastData.Get();
                // The interactable gets OnRaycastEnd before the stored hit is cleared, so it is
                // not left in its hovered state while raycasting is disabled.
                if (data)
                {
                    if (data.ObjectIsInteractable)
                    {
                        data.InteractableObject.OnRaycastEnd(GameController.LocalPlayer);
                    }
                    GameController.LocalPlayer.RaycastData.Set(null);
                }
                GameControllerSecond.Instance.RaycastManager.enabled = false;
            }

            GameController.Crossair.m_CurrentCrosshair.SetActive(false);
            PlayerDayCycle.Instance.dustMaskTPP();

            // The crane's camera object is switched off in third person, and the first-person
            // branch may switch it back on.
            if (CrainManipulation.Instance.RPC.craneCameraEnabled)
            {
                CrainManipulation.Instance.RPC.toogleCameraObject(false);
            }

            GameControllerSecond.controllerGUI.ToggleGUITPP(true);

            worldCamera.GetComponent<WorldCamera>().RefreshUICamera();

            helmetGUI.EnableTPPMode();
        }
        else
        {
            // First-person branch: the mirror of the steps above, with the raycast manager
            // re-enabled only when in a vehicle.
            StopFOVCoroutine();
            ToggleMeshes(true);
            mouseLook.CameraChange(CameraType.FPP);

            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
            {
                BaseVehicleEnabler vehicle = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().CurrentVehicleEnabler;
                if (vehicle is RoverEnabler)
                {
                    if (GameControllerSecond.Instance.MapMagicObject)
                    {
                        GameControllerSecond.Instance.MapMagicObject.ChangeSonarMaterial(false);
                    }

                    (vehicle as RoverEnabler).RoverPanelController.ToggleMinerSonarOperatorStencil(true);

                    GameController.WorldCamera.GetComponent<WorldCamera>().ToggleMinerSonarOperatorStencil(false);

                }

                GameControllerSecond.Instance.RaycastManager.enabled = true;
            }
            worldCamera.gameObject.transform.parent = fPPCamera.transform;
            RefreshPosition();
            worldCamera.nearClipPlane = 0.1f;
            helmetGUI.EnableFPPMode();
            foreach (GameObject obj in helmetGUI.additionalObjHUD)
            {
                obj.SetActive(true);
            }
            cameraType = CameraType.FPP;

            GameController.Crossair.m_CurrentCrosshair.SetActive(true);
            PlayerDayCycle.Instance.dustMaskFPP();

            // Entering first person while the crane is usable and its camera is on locks mouse
            // look, faces the player forward, disables scroll zoom and eases the FOV to 40.
            if (CrainManipulation.Instance.CanUse && CrainManipulation.Instance.RPC.craneCameraEnabled)
            {
                MouseLook.Instance.locked = true;
                GameController.LocalPlayer.transform.localRotation = Quaternion.identity;
                MouseLook.Instance.transform.localEulerAngles = new Vector3(-5, -5, 0);
                this.canScroll = false;
                SetFovLerp(40);
                CrainManipulation.Instance.RPC.toogleCameraObject(true);
            }

            GameControllerSecond.controllerGUI.ToggleGUITPP(false);

            worldCamera.GetComponent<WorldCamera>().RefreshUICamera();
        }
        if (OnCameraChange != null)
        {
            OnCameraChange(cameraType);
        }

        ChangePlayerHandsShader(cameraType);
    }

    public void SetCanChangeCamera(bool canChange)
    {
        canChangeCamera = canChange;
    }

    /// <summary>
    /// A switch only happens when switching is allowed and the player is not lying, sitting or
    /// idling seated.
    /// </summary>
    public void changeCamera()
    {
        if (canChangeCamera && !GameController.LocalPlayer.Lie.Active && !GameController.LocalPlayer.Sit.Active && !GameController.LocalPlayer.SitIdle.Active)
        {
            ChangeCameraForce();
        }
    }

    /// <summary>
    /// Mouse look is disabled for exactly one frame; the coroutine re-enables it after the next
    /// frame begins.
    /// </summary>
    public void RefreshMouseLook()
    {
        mouseLook.enabled = false;
        StartCoroutine(afterCHangeToTPP());
    }

    private IEnumerator afterCHangeToTPP()
    {
        yield return null;
        mouseLook.enabled = true;
    }
    
    /// <summary>
    /// In first person the player meshes go onto the first-person layer and the tool camera
    /// renders; in third person they return to the default layer.
    /// </summary>
    private void ChangePlayerHandsShader(CameraType type)
    {
        if (type == CameraType.FPP)
        {
            playerMaleMesh.transform.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.FIRST_PERSON;
            playerFemaleMesh.transform.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.FIRST_PERSON;
            toolCamera.enabled = true;
            // Clears the TPPAdditionalLayers bits whether or not they were set beforehand.
            worldCamera.cullingMask &= ~TPPAdditionalLayers.value;
        }
        else
        {
            playerMaleMesh.transform.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.DEFAULT;
            playerFemaleMesh.transform.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.DEFAULT;
            toolCamera.enabled = false;
            // Adds the extra third-person layers to the world camera's culling mask, which the
            // first-person branch removes.
            worldCamera.cullingMask |= TPPAdditionalLayers;
        }
        
    }

    /// <summary>
    /// Forces first person whatever the current mode, also deactivating the third-person rig, but
    /// leaves vehicle stencils and the crane camera untouched.
    /// </summary>
    public void CameraRefreshAfterSleep()
    {
        ToggleMeshes(true);
        mouseLook.CameraChange(CameraType.FPP);

        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
        {
            GameControllerSecond.Instance.RaycastManager.enabled = true;
        }

        worldCamera.gameObject.transform.parent = fPPCamera.transform;


        RefreshPosition();


        worldCamera.nearClipPlane = 0.1f;

        tPPCamera.SetActive(false);

        helmetGUI.EnableFPPMode();
        foreach (GameObject obj in helmetGUI.additionalObjHUD)
        {
            obj.SetActive(true);
        }
        cameraType = CameraType.FPP;

        GameController.Crossair.m_CurrentCrosshair.SetActive(true);
        PlayerDayCycle.Instance.dustMaskFPP();

        if (OnCameraChange != null)
        {
            OnCameraChange(cameraType);
        }

        ChangePlayerHandsShader(cameraType);
    }

    public void CameraAfterRagdoll()
    {
        RefreshMouseLook();
    }

    /// <summary>
    /// Each list gets the opposite visibility of its counterpart, so exactly one of the helmet pair
    /// is active afterwards.
    /// </summary>
    private void ToggleMeshes(bool isFPP)
    {
        foreach (SkinnedMeshRenderer rend in TPPMesh)
        {
            rend.enabled = !isFPP;
        }
        foreach (SkinnedMeshRenderer rend in FPPMesh)
        {
            rend.enabled = isFPP;
        }
        foreach (GameObject go in TPPObjects)
        {
            go.gameObject.SetActive(!isFPP);
        }
        foreach (GameObject go in FPPObjects)
        {
            go.gameObject.SetActive(isFPP);
        }
        airEscapeHelmetTPP.SetActive(!isFPP);
        airEscapeHelmetFPP.SetActive(isFPP);
    }
    /// <summary>
    /// Relies on the crash helmet being the first child of the helmet object, which ToggleHelmetOn
    /// toggles, so hiding the helmet hides it too.
    /// </summary>
    public void ToggleCrashHelmet(bool isOn)
    {
        airEscapeHelmetTPP.transform.GetChild(0).GetChild(0).gameObject.SetActive(isOn);
        airEscapeHelmetFPP.transform.GetChild(0).GetChild(0).gameObject.SetActive(isOn);
    }

    public void ToggleHelmetOn(bool isOn)
    {
        airEscapeHelmetTPP.transform.GetChild(0).gameObject.SetActive(isOn);
        airEscapeHelmetFPP.transform.GetChild(0).gameObject.SetActive(isOn);
    }

    /// <summary>
    /// Resets the world camera's local transform to identity so it takes its parent rig's pose
    /// exactly.
    /// </summary>
    public void RefreshPosition()
    {
        worldCamera.gameObject.transform.localRotation = Quaternion.identity;
        worldCamera.gameObject.transform.localPosition = Vector3.zero;
        worldCamera.gameObject.transform.localScale = Vector3.one;
    }


    /// <summary>
    /// Сбрасывает фов в настройках по умолчанию. Сбрасывает зум до 0
    /// </summary>
    public void ResetFov()
    {
        // Unlike ResetFovLerp, this cancels any easing and applies the settings FOV in one step.
        targetFov = GameSettings.Values.Game.FOV;
        targetZoom = 0;
        StopFOVCoroutine();
        SetFov(targetFov);
    }

    public void ResetFovLerp()
    {
        targetZoom = 0;
        SetFovLerp(GameSettings.Values.Game.FOV);
    }

    /// <summary>
    /// Restarts easing from the camera's current FOV, so a new target replaces an easing still
    /// running.
    /// </summary>
    public void SetFovLerp(float value)
    {
        targetFov = value;
        StopFOVCoroutine();
        FovCoroutine = StartCoroutine(FovEnumerator(FovLerpSpeed));
    }
    
    private IEnumerator FovEnumerator(float speed = -1)
    {
        // A speed of -1 is the "not given" value and becomes 25.
        if (Mathf.Abs(speed - (-1)) < 0.000001f)
        {
            speed = 25f;
        }
            
        float fov = worldCamera.fieldOfView;
        float clampedFOVTarget = targetFov;
        while (Mathf.Abs( clampedFOVTarget - fov) > 0.01f)
        {
            // Exponential approach: at speed 7 and a 0.016 s frame, t is 0.112, so easing from 70
            // to 50 gives 67.76 on the first frame. Lerp clamps t to 1, so a long frame reaches
            // the target at once.
            fov = Mathf.Lerp(fov, clampedFOVTarget, speed * Time.deltaTime);
            SetFov(fov);
            yield return null;
        }
        // Once within 0.01 the loop ends and the exact target is written.
        fov = clampedFOVTarget;
        SetFov(fov);
        FovCoroutine = null;
    }

    /// <summary>
    /// The world, tool and UI cameras always share one FOV, so tool and UI overlays stay aligned
    /// with the world view.
    /// </summary>
    private void SetFov(float fov)
    {
        worldCamera.fieldOfView = fov;
        toolCamera.fieldOfView = fov;
        worldCamera.GetComponent<WorldCamera>().UiCamera.fieldOfView = fov;
    }
    
    private void StopFOVCoroutine()
    {
        if (FovCoroutine != null)
        {
            StopCoroutine(FovCoroutine);
        }
        FovCoroutine = null;
    }
    
    /// <summary>
    /// Zoom is scroll-driven only in first person, with scrolling allowed, empty hands and no
    /// multiple building panel open.
    /// </summary>
    private void zoomByScrollValue()
    {
        if(cameraType == CameraType.FPP &&
            canScroll &&
            GameController.LocalPlayer.EquippedItem.Get() == null &&
             !GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.MultiplePanelActive)
        {
            var scroll = GameController.LocalPlayer.ScrollValue.Get();
            // Scrolling up lowers the zoom and widens the view. Scrolling down with speed 40 and
            // sensitivity 0.5 raises the zoom from 0 to 20, so the FOV goes from 70 to 50.
            float k = scroll > 0 ? -1 : 1;
            // Only the sign of the scroll counts; each change beyond 0.01 is one step.
            if (Mathf.Abs(scroll) > 0.01f)
            {
                SetZoomLerp(targetZoom + k * zoomScrollSpeed * GameSettings.Values.Game.MOUSE_SENSITIVITY_FPP);
            }
        }
    }
    
    private void SetZoomLerp(float zoom)
    {
        // Clamped, so repeated scrolling stops at maxZoom (30 by default) and minZoom, which has
        // no initializer here.
        targetZoom = Mathf.Clamp(zoom, minZoom, maxZoom);
        
        SetFovLerp(GameSettings.Values.Game.FOV - targetZoom);
    }
}
