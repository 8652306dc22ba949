/*
 * Runs a rover's hook-lift trailer. A trigger volume picks a tagged semi-trailer as
 * ConnectedObject, and TryChangeStatus either hooks it onto ParentPoint or lowers it to the
 * ground. Animator states on layer 0 gate each step: PickUpHook reparents and freezes the load,
 * and CheckCanDroop waits for the PickUpHook state before marking the hook up. DroopHook waits for
 * Drooped and stops early if BreakDroopHook interrupts it. If the load hangs in the air, DroopHook
 * lifts it again; otherwise it releases the load's physics and clears the connection. The fields
 * isUp and isPicking block re-entry while an animation runs, per-type parts are wired to the
 * crane's RPC on pickup and unwired after a drop, and the unload helpers schedule bucket or
 * container drops half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

public class Trailer : MonoBehaviour
{
    /// <summary>
    /// The coroutines poll its current layer-0 state name (PickUpHook, DroopHook, Drooped) to
    /// sequence pickup, drop and sound, and the PickUp, Droop and BackToUp triggers drive it.
    /// </summary>
    public Animator m_Animator;
    /// <summary>
    /// OnTriggerEnter sets it when a tagged pickup element enters; it is cleared on exit or after a
    /// completed drop. PickUpHook, DroopHook and AfterDropManageSemiTrailerType expect it to be
    /// non-null.
    /// </summary>
    public Transform ConnectedObject;
    /// <summary>
    /// The hook mount that the load is parented to during pickup; the load is placed at its local
    /// origin.
    /// </summary>
    public Transform ParentPoint;
    /// <summary>
    /// Becomes true once a lift completes. While it is true, trigger enter and exit no longer
    /// change the connection, and TryChangeStatus takes the drop branch.
    /// </summary>
    public bool isUp;
    /// <summary>
    /// True while a pickup or drop sequence runs. TryChangeStatus ignores calls while it is set,
    /// and OnTriggerExit keeps the connection.
    /// </summary>
    public bool isPicking;
    /// <summary>
    /// Constraints applied to the load's Rigidbody while it rides on the hook, in PickUpHook and
    /// SetFromCrusher.
    /// </summary>
    public RigidbodyConstraints OnPack;
    /// <summary>
    /// Constraints applied to the load's Rigidbody when DroopHook releases it.
    /// </summary>
    public RigidbodyConstraints OnGround;
    public Trailer.SemiTruckType WhatIsConnected;
    /// <summary>
    /// Static, so every trailer shares it. Together with IsOnRestrictedArea it decides in
    /// TryChangeStatus whether a detach is refused.
    /// </summary>
    public static bool isOnDropZone;
    public GameObject inventory;
    /// <summary>
    /// Every Collider on each listed object is disabled on pickup and re-enabled on drop or reset.
    /// </summary>
    public GameObject[] collidersToDisableWhenTakeContainer;
    /// <summary>
    /// Static event invoked when a drop begins, but only if it has been assigned.
    /// </summary>
    public static UnityEvent Droping;
    public static BigShredder DropingTarget;
    public AudioSource _as;
    public Transform keeperGrabPoint;
    public Transform containerGrabPoint;
    public Transform tank3In1GrabPoint;
    public Transform tankGrabPoint;
    [HideInInspector]
    public RoverBucket _roverBucket;
    [HideInInspector]
    public Container _container;
    [SerializeField]
    private RoverTrailerCheckPlace checkPlace;
    private Collider _connectedObjectCollider;
    private Rigidbody _connectedObjectRigidbody;
    public static bool IsOnRestrictedArea;
    /// <summary>
    /// BreakDroopHook sets it to tell a waiting DroopHook coroutine to stop; DroopHook clears it as
    /// it exits.
    /// </summary>
    private bool isBackToUp;

    /// <summary>
    /// Collider of ConnectedObject, cached on first use and refilled when ConnectedObject changes.
    /// Null while nothing is connected.
    /// </summary>
    private Collider ConnectedObjectCollider
    {
        get
        {
            if (this.ConnectedObject == null)
                return null;
            // Fetches again when the cache is empty or its transform is not the current
            // ConnectedObject, so switching loads refreshes the cache.
            if (this._connectedObjectCollider == null || this._connectedObjectCollider.transform != this.ConnectedObject)
                this._connectedObjectCollider = this.ConnectedObject.GetComponent<Collider>();
            return this._connectedObjectCollider;
        }
    }

    /// <summary>
    /// Uses the same caching scheme as ConnectedObjectCollider, for the load's Rigidbody; it is
    /// null while nothing is connected.
    /// </summary>
    private Rigidbody ConnectedObjectRigidbody
    {
        get
        {
            if (this.ConnectedObject == null)
                return null;
            if (this._connectedObjectRigidbody == null || this._connectedObjectRigidbody.transform != this.ConnectedObject)
                this._connectedObjectRigidbody = this.ConnectedObject.GetComponent<Rigidbody>();
            return this._connectedObjectRigidbody;
        }
    }

    /// <summary>
    /// Searches the load and its children. Returns null when nothing is connected or no bucket is
    /// found.
    /// </summary>
    public RoverBucket GetRoverBucket()
    {
        if (this.ConnectedObject == null)
            return null;
        return this.ConnectedObject.GetComponentInChildren<RoverBucket>();
    }

    /// <summary>
    /// Passes this trailer's death on to the crane's vehicle: it copies the damage type and applies
    /// -4000 health to the vehicle's UnitVitals. Explosion damage also copies lastExplosion and
    /// uses its CanDestroyObjects flag, Natural stays Natural, and any other type is applied as
    /// Intentional with destruction allowed.
    /// </summary>
    public void basicDeathMethod()
    {
        UnitVitals component1 = this.GetComponent<UnitVitals>();
        UnitVitals component2 = UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.vehicleCont.GetComponent<UnitVitals>();
        component2.Entity.damageType = component1.Entity.damageType;
        if (component1.Entity.damageType == UltimateSurvival.EntityEventHandler.DamageType.Explosion)
        {
            component2.lastExplosion = component1.lastExplosion;
            component2.Try_ChangeHealth(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-4000f, null, new Vector3(), new Vector3(), 0.0f), UltimateSurvival.EntityEventHandler.DamageType.Explosion, component2.lastExplosion.CanDestroyObjects);
        }
        else if (component1.Entity.damageType == UltimateSurvival.EntityEventHandler.DamageType.Natural)
            component2.Try_ChangeHealth(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-4000f, null, new Vector3(), new Vector3(), 0.0f), UltimateSurvival.EntityEventHandler.DamageType.Natural, true);
        else
            component2.Try_ChangeHealth(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-4000f, null, new Vector3(), new Vector3(), 0.0f), UltimateSurvival.EntityEventHandler.DamageType.Intentional, true);
    }

    /// <summary>
    /// Toggles the joint's angular Y limit. Only a limit of exactly 0 switches it to 20 degrees;
    /// any other value switches it to 0. A fresh SoftJointLimit is assigned, so its other fields go
    /// back to their defaults.
    /// </summary>
    public void SwitchTrailerControll()
    {
        SoftJointLimit limit = new SoftJointLimit();
        if (this.GetComponent<ConfigurableJoint>().angularYLimit.limit == 0.0f)
            limit.limit = 20f;
        else
            limit.limit = 0.0f;
        this.GetComponent<ConfigurableJoint>().angularYLimit = limit;
    }

    [ContextMenu("TryChange")]
    public void TryChangeStatus()
    {
        BetterDebug.Log("Trailers", "Trailer::TryChangeStatus" + IsOnRestrictedArea + " :: " + isOnDropZone);
        if (IsOnRestrictedArea && !isOnDropZone)
        {
            ShowUnableToDetachTrailerMsg();
        }
        else
        {
            if (this.isPicking)
                return;
            if (this.isUp)
            {
                if (this.ConnectedObject == null)
                    return;
                // A raised load also cannot be lowered inside a drop zone, so a drop zone only
                // gets past the restricted-area check above.
                if (isOnDropZone)
                {
                    ShowUnableToDetachTrailerMsg();
                    return;
                }
                BetterDebug.Log("Trailers", "Trailer::Zdejmuje poza kruszarką");
                // Blocks further toggles until DroopHook finishes, or until BreakDroopHook and
                // SetHookAfterBack restore the up state.
                this.isPicking = true;
                // Keeps physics from moving the load while the hook lowers it; DroopHook later
                // restores dynamic physics.
                this.ConnectedObjectRigidbody.isKinematic = true;
                this.m_Animator.SetTrigger("Droop");
                this.checkPlace.gameObject.SetActive(true);
                this.StartCoroutine(this.PlaySound());
                this.StartCoroutine(this.DroopHook());
                UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.disableAttachHookEmis();
                // Starts the crane panel's disconnecting progress notification, passing 12 as its
                // time argument.
                UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.startProgressCoroutine(RoverPanelController.ProgressRoverNotification.ProgressType.SEMI_TRAILER_DISCONNECTING, 12f);
                // Droping is static and may be unassigned; since the invoke is the last step, the
                // early return only skips it.
                if (Trailer.Droping == null)
                    return;
                Trailer.Droping.Invoke();
            }
            else
            {
                // Unity's object truthiness is used here, so a destroyed load also counts as
                // missing.
                if (!this.ConnectedObject)
                    return;
                this.PickUpHook();
                this.StartCoroutine(this.PlaySound());
                // The crane's load position is set only outside transport mode.
                if (!UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.transprtModeActived)
                    UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.SetCrainLoadPos();
                UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.enableAttachHookEmis();
            }
        }
    }

    /// <summary>
    /// Gives feedback for a refused detach: a red low-priority notification, an error panel on the
    /// crane, and a fixed alert clip played or queued.
    /// </summary>
    private void ShowUnableToDetachTrailerMsg()
    {
        UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.YouCantDoThat), Values.NotificationValue.LOW_PRIORITY, false, Color.red, InfoPanelManager.MType.Info, false);
        UltimateSurvival.MonoSingleton<CrainManipulation>.Instance._roverEnabler.Crain.RPC.ShowErrorPanel(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.cantDetachTrailer);
        UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[35], 0f);
    }

    /// <summary>
    /// Attaches ConnectedObject to the hook. It disables the listed colliders, parents the load at
    /// ParentPoint with zero rotation, and makes it kinematic, gravity-free and constrained by
    /// OnPack. It then triggers PickUp, reports the type to the crane and wires the type's
    /// component to the crane's RPC. isUp is set later by CheckCanDroop.
    /// </summary>
    private void PickUpHook()
    {
        for (int _i = 0; _i < this.collidersToDisableWhenTakeContainer.Length; _i++)
        {
            foreach (Collider _ic in this.collidersToDisableWhenTakeContainer[_i]
              .GetComponents<Collider>())
            {
                _ic.enabled = false;
            }
        }
        this.isPicking = true;
        // SetParent keeps the world position by default, which is why the local position and
        // rotation are zeroed below to snap the load onto ParentPoint.
        this.ConnectedObject.SetParent(this.ParentPoint);
        this.ConnectedObject.SetSiblingIndex(0);
        this.ConnectedObjectRigidbody.useGravity = false;
        this.ConnectedObjectRigidbody.isKinematic = true;
        this.ConnectedObjectRigidbody.constraints = this.OnPack;
        // The load's own collider stays off while it rides on the hook; DroopHook turns it back
        // on.
        this.ConnectedObjectCollider.enabled = false;
        this.ConnectedObject.localPosition = Vector3.zero;
        this.ConnectedObject.localRotation = Quaternion.Euler(Vector3.zero);
        this.m_Animator.SetTrigger("PickUp");
        this.StartCoroutine(this.PlaySound());
        UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.changeSemiTruck(this.WhatIsConnected);
        if (this.WhatIsConnected == SemiTruckType.Tipper)
        {
            // Reuses the cached bucket when there is one; otherwise it searches the load.
            if (this._roverBucket == null)
                this._roverBucket = this.GetRoverBucket();
            this._roverBucket.connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
            // A full bucket raises the helmet HUD's tipper-full flag;
            // AfterDropManageSemiTrailerType and ResetTrailer clear it.
            if (_roverBucket.IsFull())
                UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = true;
        }
        else if (this.WhatIsConnected == SemiTruckType.Container)
        {
            if (this._container == null)
                this._container = this.ConnectedObject.GetComponentInChildren<Container>();
            this._container.connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
            this.ConnectedObject.GetComponent<ConteinerDataHolder>().conInvPanel.connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
        }
        else if (this.WhatIsConnected == SemiTruckType.Tank)
        {
            this.ConnectedObject.GetComponentInChildren<TanksPanel>().connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
            // The first child's BoxCollider stays off while a tank is carried;
            // AfterDropManageSemiTrailerType turns it back on.
            this.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = false;
        }
        else if (this.WhatIsConnected == SemiTruckType.Tank3in1)
        {
            this.ConnectedObject.GetComponentInChildren<TanksPanel>().connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
            this.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = false;
        }
        // DroopHook clears this flag once the load is released.
        this.ConnectedObject.GetComponent<SemiTrailerData>().attached = true;
        this.StartCoroutine(this.CheckCanDroop());
    }

    /// <summary>
    /// Polls every frame until layer 0 reaches PickUpHook, then completes the lift through CanDroop
    /// and starts the connecting progress notification.
    /// </summary>
    private IEnumerator CheckCanDroop()
    {
        while (!this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("PickUpHook"))
            yield return null;
        this.CanDroop();
        UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.startProgressCoroutine(RoverPanelController.ProgressRoverNotification.ProgressType.SEMI_TRAILER_CONNECTING, 12f);
    }

    /// <summary>
    /// Completes a lift: isUp becomes true, isPicking false, and the PickUp trigger is reset so a
    /// leftover trigger cannot start another lift.
    /// </summary>
    private void CanDroop()
    {
        this.isUp = true;
        this.m_Animator.ResetTrigger("PickUp");
        this.isPicking = false;
    }

    /// <summary>
    /// Drop coroutine started by TryChangeStatus. It waits for Drooped and returns early if
    /// BreakDroopHook set isBackToUp. If the load hangs in the air, it lifts again through PickUp
    /// and CheckCanDroop and keeps the connection. Otherwise it re-enables the colliders, unparents
    /// the load, restores its physics, clears the type wiring and finally the connection.
    /// </summary>
    private IEnumerator DroopHook()
    {
        while (!this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Drooped"))
        {
            if (this.isBackToUp)
            {
                // The flag is consumed here so the next drop starts clean.
                this.isBackToUp = false;
                yield break;
            }
            yield return null;
        }

        SemiTrailerData data = this.ConnectedObject.GetComponent<SemiTrailerData>();
        // Checked before anything is released, so a re-lift leaves the load parented and
        // kinematic.
        if (data.CheckIsHangsInAir())
        {
            this.m_Animator.SetTrigger("PickUp");
            this.StartCoroutine(this.CheckCanDroop());
            yield break;
        }

        for (int _i = 0; _i < this.collidersToDisableWhenTakeContainer.Length; _i++)
        {
            foreach (Collider _ic in this.collidersToDisableWhenTakeContainer[_i]
            .GetComponents<Collider>())
            {
                _ic.enabled = true;
            }
        }
        this.m_Animator.ResetTrigger("Droop");
        this.StartCoroutine(this.PlaySound());
        // Unparents the load to the scene root before its collider and physics are restored.
        this.ConnectedObject.SetParent(null);
        this.ConnectedObjectCollider.enabled = true;
        this.ConnectedObjectRigidbody.useGravity = true;
        this.ConnectedObjectRigidbody.isKinematic = false;
        this.ConnectedObjectRigidbody.constraints = this.OnGround;
        // Must run before ConnectedObject and WhatIsConnected are cleared below, because it reads
        // both.
        this.AfterDropManageSemiTrailerType();
        RoverChangeBitController.Instance.toogleWelderPoster(false);
        data.attached = false;
        // The load is set kinematic again right after the physics restore, and then snapToTerrain
        // places it.
        this.ConnectedObjectRigidbody.isKinematic = true;
        data.snapToTerrain();
        this.inventory = null;
        this.ConnectedObject = null;
        this.WhatIsConnected = SemiTruckType.None;
        // The crane is told the type is now None.
        UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.changeSemiTruck(this.WhatIsConnected);
        this.isUp = false;
        this.isPicking = false;
        this.checkPlace.gameObject.SetActive(false);
    }

    /// <summary>
    /// Undoes the per-type wiring from PickUpHook. It clears the connected rover on the bucket,
    /// container, data holder or tank panel, and re-enables a tank's first-child BoxCollider. A
    /// None type does nothing. ConnectedObject must still be set.
    /// </summary>
    public void AfterDropManageSemiTrailerType()
    {
        if (this.WhatIsConnected == SemiTruckType.Tipper)
        {
            if (this._roverBucket == null)
                this._roverBucket = this.GetRoverBucket();
            this._roverBucket.ConnectedRover = null;
            // The cache is dropped so the next tipper is looked up again.
            this._roverBucket = null;
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = false;
        }
        else if (this.WhatIsConnected == SemiTruckType.Container)
        {
            if (this._container == null)
                this._container = this.ConnectedObject.GetComponentInChildren<Container>();
            this._container.ConnectedRover = null;
            this._container = null;
            this.ConnectedObject.GetComponent<ConteinerDataHolder>().connectedRover = null;
        }
        else if (this.WhatIsConnected == SemiTruckType.Tank)
        {
            this.ConnectedObject.GetComponentInChildren<TanksPanel>().connectedRover = null;
            this.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            if (this.WhatIsConnected != SemiTruckType.Tank3in1)
                return;
            this.ConnectedObject.GetComponentInChildren<TanksPanel>().connectedRover = null;
            this.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// True when a 2-unit downward ray from the load's position hits the fixed layer mask.
    /// </summary>
    private bool CheckGrounded()
    {
        if (Physics.Raycast(this.ConnectedObject.transform.position, Vector3.down, 2f, 4210688))
            return true;
        return false;
    }

    /// <summary>
    /// Casts from 2 units above the load, first downward and then upward, each within 100 units. On
    /// a hit it places this trailer 1.7 units above the hit point; with no hit nothing moves.
    /// </summary>
    private void SnapConnected()
    {
        RaycastHit hitInfo;
        if (Physics.Raycast(this.ConnectedObject.transform.position + Vector3.up * 2f, Vector3.down, out hitInfo, 100f, 4210688))
            this.transform.position = hitInfo.point + new Vector3(0.0f, 1.7f, 0.0f);
        else if (Physics.Raycast(this.ConnectedObject.transform.position + Vector3.up * 2f, Vector3.up, out hitInfo, 100f, 4210688))
            this.transform.position = hitInfo.point + new Vector3(0.0f, 1.7f, 0.0f);
    }

    /// <summary>
    /// Checks a bucket first, where cargo means ActualRB above 0. Without a bucket it asks the
    /// load's Container whether it is non-empty, and with neither it returns false. The bucket
    /// lookup always overwrites _roverBucket, and _container is overwritten only when no bucket
    /// exists; the Drop targets below use these caches.
    /// </summary>
    public bool KeeperHasCargo()
    {
        this._roverBucket = this.GetRoverBucket();
        if (this._roverBucket != null)
        {
            if (this._roverBucket.ActualRB > 0)
                return true;
            return false;
        }
        else
        {
            this._container = this.ConnectedObject.GetComponentInChildren<Container>();
            if (this._container != null)
            {
                if (!this._container.isContainerEmpty())
                    return true;
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Follows the same lookup order as KeeperHasCargo. A bucket counts as not full while ActualRB
    /// &lt; MaxRB (for example 3 of 5 is true and 5 of 5 is false), and a container uses
    /// IsContainerNotFull.
    /// </summary>
    public bool KeeperHasCargoNotFull()
    {
        this._roverBucket = this.GetRoverBucket();
        if (this._roverBucket != null)
        {
            if (this._roverBucket.ActualRB < this._roverBucket.MaxRB)
                return true;
            return false;
        }
        else
        {
            this._container = this.ConnectedObject.GetComponentInChildren<Container>();
            if (this._container != null)
            {
                if (this._container.IsContainerNotFull())
                    return true;
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Starts unloading a tipper or container that has cargo. It freezes the trailer's Rigidbody,
    /// sets the animator's Clear bool, schedules DropRock or DropRockContainer 0.5 s later and
    /// marks the crane as unloading. Otherwise it returns false and changes nothing.
    /// </summary>
    public bool DropRocksFromKeeper()
    {
        if (this.WhatIsConnected == SemiTruckType.Tipper && this.KeeperHasCargo())
        {
            this.GetComponent<Rigidbody>().isKinematic = true;
            this.m_Animator.SetBool("Clear", true);
            // Invoke is called by method name, so renaming DropRock would stop this from reaching
            // it.
            this.Invoke("DropRock", 0.5f);
            UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload = true;
            return true;
        }
        else if (this.WhatIsConnected == SemiTruckType.Container && this.KeeperHasCargo())
        {
            this.GetComponent<Rigidbody>().isKinematic = true;
            this.m_Animator.SetBool("Clear", true);
            this.Invoke("DropRockContainer", 0.5f);
            UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loading counterpart of DropRocksFromKeeper. A tipper needs room according to
    /// KeeperHasCargoNotFull, while the container branch schedules DropRockToContainer directly; no
    /// Clear animation is set here.
    /// </summary>
    public bool DropRocksToKeeper()
    {
        Debug.Log("Click4");
        if (this.WhatIsConnected == SemiTruckType.Tipper)
        {
            Debug.Log("Click5");
            if (this.KeeperHasCargoNotFull())
            {
                Debug.Log("Click6");
                this.GetComponent<Rigidbody>().isKinematic = true;
                this.Invoke("DropRockToTipper", 0.5f);
                UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload = true;
                return true;
            }
        }
        else if (this.WhatIsConnected == SemiTruckType.Container)
        {
            this.GetComponent<Rigidbody>().isKinematic = true;
            this.Invoke("DropRockToContainer", 0.5f);
            UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// These four methods are reached only through the Invoke name strings above. They use the
    /// _roverBucket or _container cached by the cargo checks, the pickup or SetFromCrusher.
    /// </summary>
    private void DropRock()
    {
        this._roverBucket.Drop();
    }

    private void DropRockToTipper()
    {
        this._roverBucket.DropTo();
    }

    private void DropRockContainer()
    {
        this._container.Drop();
    }

    private void DropRockToContainer()
    {
        this._container.DropTo();
    }

    /// <summary>
    /// Unless the animator is already in Drooped, it triggers Droop, clears isUp and isPicking,
    /// re-enables the listed colliders and clears the welder poster and tipper-full flag.
    /// ConnectedObject and the load's physics are left as they are.
    /// </summary>
    public void ResetTrailer()
    {
        if (!this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Drooped"))
        {
            this.m_Animator.SetTrigger("Droop");
            this.StartCoroutine(this.PlaySound());
            this.isUp = false;
            this.isPicking = false;
            for (int _i = 0; _i < this.collidersToDisableWhenTakeContainer.Length; _i++)
            {
                foreach (Collider _ic in this.collidersToDisableWhenTakeContainer[_i]
                  .GetComponents<Collider>())
                {
                    _ic.enabled = true;
                }
            }
            RoverChangeBitController.Instance.toogleWelderPoster(false);
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = false;
        }
    }

    /// <summary>
    /// Raises the hook without attaching anything. isUp and isPicking are set at once, and
    /// CheckCanDroop clears isPicking when PickUpHook is reached.
    /// </summary>
    public void WaitForContentFromCrusher()
    {
        this.m_Animator.SetTrigger("PickUp");
        this.isPicking = true;
        this.isUp = true;
        this.StartCoroutine(this.CheckCanDroop());
    }

    /// <summary>
    /// Interrupts a drop only while the animator is in DroopHook and no interrupt is pending. It
    /// sets isBackToUp so DroopHook stops, triggers BackToUp, hides checkPlace, freezes the trailer
    /// and leaves WaitForBreak to restore the up state. A container load shows the welder poster
    /// again, and a full tipper raises the HUD flag again.
    /// </summary>
    public void BreakDroopHook()
    {
        if (!this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("DroopHook") || this.isBackToUp)
            return;
        this.isBackToUp = true;
        this.m_Animator.SetTrigger("BackToUp");
        this.checkPlace.gameObject.SetActive(false);
        this.StartCoroutine(this.WaitForBreak());
        this.GetComponent<Rigidbody>().isKinematic = true;
        if (this.WhatIsConnected == SemiTruckType.Container)
        {
            RoverChangeBitController.Instance.toogleWelderPoster(true);
        }
        else
        {
            if (this.WhatIsConnected != SemiTruckType.Tipper || !this._roverBucket.IsFull())
                return;
            UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = true;
        }
    }

    /// <summary>
    /// Once PickUpHook is reached, it unfreezes the trailer only when the player is in a vehicle
    /// and the crane's CanUse is false, then restores the hook state.
    /// </summary>
    private IEnumerator WaitForBreak()
    {
        while (!this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("PickUpHook"))
            yield return null;
        if (UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 == UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle && !UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.CanUse)
            this.GetComponent<Rigidbody>().isKinematic = false;
        this.SetHookAfterBack();
    }

    /// <summary>
    /// Repeats the crane steps of the pickup branch in TryChangeStatus, and marks the load attached
    /// and the hook up again when a load is still connected.
    /// </summary>
    private void SetHookAfterBack()
    {
        if (!UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.transprtModeActived)
            UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.SetCrainLoadPos();
        UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.enableAttachHookEmis();
        if (this.ConnectedObject)
        {
            this.ConnectedObject.GetComponent<SemiTrailerData>().attached = true;
            this.CanDroop();
        }
        this.m_Animator.ResetTrigger("BackToUp");
    }

    /// <summary>
    /// Installs a load handed over by the crusher, without any pickup animation. It sets the type
    /// and object, zeroes the object's local pose under OnPack constraints, reports the type to the
    /// crane, then wires the type's component to the crane's RPC and marks the load attached. Any
    /// exception during the wiring is caught and only logged.
    /// </summary>
    public void SetFromCrusher(Trailer.SemiTruckType newtype, Transform _connectedObject)
    {
        this.WhatIsConnected = newtype;
        this.ConnectedObject = _connectedObject;
        // A null object skips the pose setup, but the type is still reported to the crane.
        if (this.ConnectedObject != null)
        {
            this.ConnectedObjectRigidbody.constraints = this.OnPack;
            this.ConnectedObject.localPosition = Vector3.zero;
            this.ConnectedObject.localRotation = Quaternion.Euler(Vector3.zero);
        }
        UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC.changeSemiTruck(this.WhatIsConnected);
        try
        {
            if (this.WhatIsConnected == SemiTruckType.Tipper)
            {
                this._roverBucket = this.GetRoverBucket();
                this._roverBucket.connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
                this.ConnectedObject.GetComponent<SemiTrailerData>().attached = true;
                if (this._roverBucket.IsFull())
                    UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.TipperFullMessageGUITPP.ConditionTipperFull = true;
            }
            else if (this.WhatIsConnected == SemiTruckType.Container)
            {
                this._container = this.ConnectedObject.GetComponentInChildren<Container>();
                this._container.connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
                this.ConnectedObject.GetComponent<SemiTrailerData>().attached = true;
                for (int _i = 0; _i < this.collidersToDisableWhenTakeContainer.Length; _i++)
                {
                    foreach (Collider _ic in this.collidersToDisableWhenTakeContainer[_i]
                      .GetComponents<Collider>())
                    {
                        _ic.enabled = false;
                    }
                }
                this.ConnectedObject.GetComponent<ConteinerDataHolder>().conInvPanel.connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
                // Only the container branch sets inventory, matching OnTriggerEnter.
                this.inventory = _connectedObject.gameObject;
                if (this._roverBucket != null)
                    this._roverBucket = null;
            }
            else if (this.WhatIsConnected == SemiTruckType.Tank)
            {
                this.ConnectedObject.GetComponent<SemiTrailerData>().attached = true;
                this.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = false;
                this.ConnectedObject.GetComponentInChildren<TanksPanel>().connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
                if (this._roverBucket != null)
                    this._roverBucket = null;
            }
            else
            {
                if (this.WhatIsConnected != SemiTruckType.Tank3in1)
                    return;
                this.ConnectedObject.GetComponent<SemiTrailerData>().attached = true;
                this.ConnectedObject.GetChild(0).GetComponent<BoxCollider>().enabled = false;
                this.ConnectedObject.GetComponentInChildren<TanksPanel>().connectRover(UltimateSurvival.MonoSingleton<CrainManipulation>.Instance.RPC);
                if (this._roverBucket != null)
                    this._roverBucket = null;
            }
        }
        catch
        {
            Debug.Log("Coś nie działa");
        }
    }

    public List<GameObject> additionalColliderOnCrainUseList = new List<GameObject>();
    public List<Collider> colliderInsideWheel = new List<Collider>();

    /// <summary>
    /// While the hook is down, each tagged RoverPickupElement that enters replaces the load
    /// candidate. Its SemiTrailerData, which must be present, supplies the type, and a container
    /// also becomes inventory.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("RoverPickupElement") || this.isUp)
            return;
        this.ConnectedObject = other.transform;
        SemiTrailerData component = other.transform.GetComponent<SemiTrailerData>();
        this.WhatIsConnected = component.semiTrailerType;
        if (component.semiTrailerType != SemiTruckType.Container)
            return;
        this.inventory = other.gameObject;
    }

    /// <summary>
    /// Ignored while the hook is up or a sequence runs. The connection is cleared only when the
    /// current candidate leaves, but inventory is cleared on any tagged exit.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("RoverPickupElement") || this.isUp || this.isPicking)
            return;
        if (this.ConnectedObject == other.transform)
        {
            this.ConnectedObject = null;
            this.WhatIsConnected = SemiTruckType.None;
        }
        this.inventory = null;
    }

    /// <summary>
    /// Zeroes temp's local position and rotation one frame later through afterAwake.
    /// </summary>
    public void startCorAfterLoad(GameObject temp)
    {
        this.StartCoroutine(this.afterAwake(temp));
    }

    private IEnumerator afterAwake(GameObject temp)
    {
        yield return null;
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// Polls every 0.1 s. It waits until layer 0 is in PickUpHook or DroopHook, keeps the
    /// AudioSource playing while either state lasts, then stops it.
    /// </summary>
    private IEnumerator PlaySound()
    {
        while (!this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("PickUpHook") && !this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("DroopHook"))
            yield return new WaitForSeconds(0.1f);
        while (this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("PickUpHook") || this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName("DroopHook"))
        {
            if (!this._as.isPlaying)
                this._as.Play();
            yield return new WaitForSeconds(0.1f);
        }
        this._as.Stop();
    }

    /// <summary>
    /// Deactivates ParentPoint's GameObject and reactivates it 0.3 s later through the name-based
    /// Invoke of EnableParentPoint.
    /// </summary>
    public void RefreshHook()
    {
        BetterDebug.Log("Trailers", "Trailer::RefreshHook");
        this.ParentPoint.gameObject.SetActive(false);
        this.Invoke("EnableParentPoint", 0.3f);
    }

    private void EnableParentPoint()
    {
        this.ParentPoint.gameObject.SetActive(true);
    }

    /// <summary>
    /// Values used for WhatIsConnected; None means there is no load candidate.
    /// </summary>
    public enum SemiTruckType
    {
        None,
        Tipper,
        Tank,
        Tank3in1,
        Container,
    }
}
