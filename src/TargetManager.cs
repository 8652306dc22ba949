/*
 * Keeps the navigation targets (mission, knowledge, danger and map pins) and builds two on-screen
 * markers for each one. One is a helmet marker that points at the target; the other is an
 * indicator under GUIController.spownParent. Targets added while the HUD or the targets are hidden
 * are stored without markers. ShowAllTargets later rebuilds markers for everything stored, and
 * HideAllTargets removes the markers but keeps the entries. Indicators are switched off instead of
 * destroyed, and SpawnIndicator reuses an inactive one that is still bound to the same target
 * point.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;


public class TargetManager : MonoSingleton<TargetManager>
{
    #region helpersVars

    /// <summary>
    /// Static; Start sets it to the first child of the local player's first-person camera.
    /// </summary>
    public static Transform Helper;

    public static Transform HelperVehicle;

    #endregion

    #region HeaderVars

    [Header("Znaczniki misji")]
    [SerializeField] public Color MissionColor;

    [Header("Znaczniki do bazy wiedzy")]
    public Color knowladgeTargetColor;

    [Header("Znaczniki do bazy wiedzy")]
    public Color waterSpotTargerColor;
    public Color dangerTargetColor;

    #endregion


    /// <summary>
    /// Static, so it outlives a single manager; OnDestroy clears it. An entry has no helmet marker
    /// if it was added while markers were hidden.
    /// </summary>
    private static List<Target> TargetList = new List<Target>();
    /// <summary>
    /// HideAllTargets sets this and ShowAllTargets clears it. While it is true, CheckGUI returns
    /// false and new targets are stored without markers.
    /// </summary>
    private bool isHiddingTargets = false;
    /// <summary>
    /// Map pins are kept apart from TargetList, belong to this instance, and carry their own
    /// colour.
    /// </summary>
    List<Target> mapPinsTargets = new List<Target>();
    [SerializeField] protected GameObject helmetTargetPrefab = null;

    [SerializeField] private GameObject tutorialTarget;


    /// <summary>
    /// Reused buffers for GetComponentsInChildren, cleared before each fill.
    /// </summary>
    List<GUILookAtCurrentTarget> gUILookAtCurrentTargetInChildren = new List<GUILookAtCurrentTarget>();
    List<Indicator> indicatorInChildren = new List<Indicator>();

    public GameObject TutorialTarget => tutorialTarget;

    public bool IsHiddingTargets { get => isHiddingTargets; set => isHiddingTargets = value; }

    #region UnityCallbacks


    // Start is called before the first frame update
    void Start()
    {
        // Registers itself, so static methods and other callers reach this instance through
        // GameControllerSecond.
        UltimateSurvivalMod.GameControllerSecond.TargetManager = this;
        Helper = GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera.transform.GetChild(0);
        if (Helper == null)
        {
            Debug.LogError("Brak helpera pod kamerą, pozycje na kompasie będą wyświetlane błędnie");
        }
    }

    #endregion

    #region MainMethod

    public void AddNewTransformTarget(Transform _target, TargetType _type)
    {
        // A null or destroyed transform is ignored.
        if (!_target)
            return;

        // Duplicates are matched by name, position and type; see IsExist.
        if (IsExist(_target, _type))
        {
            Debug.Log("Double Target");
            return;
        }


        // With markers hidden, only the entry is stored. ShowAllTargets later re-adds it through
        // this method, which then builds its markers.
        if (!CheckGUI())
        {
            TargetList.Add(new Target(_target, _type));
            return;
        }

        // Types without a case, such as MapPin, keep a transparent marker colour.
        Color MarkerColor = Color.clear;

        switch (_type)
        {
            case TargetType.Mission:
                MarkerColor = UltimateSurvivalMod.GameControllerSecond.TargetManager.MissionColor;
                break;
            case TargetType.Knowledge:
                MarkerColor = UltimateSurvivalMod.GameControllerSecond.TargetManager.knowladgeTargetColor;
                break;
            case TargetType.Danger:
                MarkerColor = UltimateSurvivalMod.GameControllerSecond.TargetManager.dangerTargetColor;
                break;
        }

        // A world marker is spawned at the target's position at this moment. The helmet marker
        // points at this marker, while the Target keeps the original transform for lookups and
        // removal.
        GameObject currentMissionPointPrefab =
            Instantiate(Resources.Load("CurrentMissionPrefab", typeof(GameObject))) as GameObject;
        currentMissionPointPrefab.name = "CurrentMissionPrefab - " + _target.name;
        currentMissionPointPrefab.transform.position = _target.position;
        //gorna szpica
        currentMissionPointPrefab.GetComponentInChildren<SpriteRenderer>().color = MarkerColor;

        GUILookAtCurrentTarget gUILookAtCurrentTarget =
            Instantiate(helmetTargetPrefab).GetComponent<GUILookAtCurrentTarget>();
        gUILookAtCurrentTarget.SetTarget(currentMissionPointPrefab.transform, _type);
        gUILookAtCurrentTarget.SetColor(MarkerColor, false);

        Target target = new Target(_target, gUILookAtCurrentTarget, _type);
        TargetList.Add(target);
        UltimateSurvivalMod.GameControllerSecond.TargetManager.SpawnIndicator(target);
    }

    /// <summary>
    /// Compares by name and position, not by reference. Two separate transforms with the same name
    /// at the same spot therefore count as one, and entries whose transform was destroyed are
    /// skipped.
    /// </summary>
    static bool IsExist(Transform targetTransform, TargetType targetType)
    {
        for (int i = 0; i < TargetList.Count; i++)
        {
            Transform currentTransform = TargetList[i].GetTargetPoint();

            if (!currentTransform)
                continue;

            if (currentTransform.name == targetTransform.name
                && currentTransform.position == targetTransform.position
                && TargetList[i].GetTargetType() == targetType)
            {
                return true;
            }
        }
        return false;
    }

    public static void RemoveTransformTarget(Transform _target)
    {
        // While markers are hidden there are no markers to remove, so only the first matching
        // entry is removed.
        if (!CheckGUI())
        {
            for (int i = 0; i < TargetList.Count; i++)
            {
                if (TargetList[i].GetTargetPoint() == _target)
                {
                    TargetList.Remove(TargetList[i]);
                    break;
                }
            }
            return;
        }

        // Every indicator bound to this transform is switched off first. Then the first matching
        // entry loses its helmet marker and is removed, and the break stops the loop from running
        // over the shifted list.
        UltimateSurvivalMod.GameControllerSecond.TargetManager.RemoveIndicator(_target);
        for (int i = 0; i < TargetList.Count; i++)
        {
            if (TargetList[i].GetTargetPoint() == _target)
            {
                if (TargetList[i].GetGUILookAt())
                    TargetList[i].GetGUILookAt().RemoveTarget();
                TargetList.Remove(TargetList[i]);
                break;
            }
        }
    }

    public void AddMapPinTarget(GameObject targetPrefab, Color color)
    {
        // Stored with no helmet marker; ShowMapPinTarget creates one later.
        if (!CheckGUI())
        {
            mapPinsTargets.Add(new Target(targetPrefab.transform, null, TargetType.MapPin, color));
            return;
        }

        GUILookAtCurrentTarget gUILookAtCurrentTarget =
            Instantiate(helmetTargetPrefab).GetComponent<GUILookAtCurrentTarget>();
        gUILookAtCurrentTarget.SetTarget(targetPrefab.transform, TargetType.MapPin);
        gUILookAtCurrentTarget.SetColor(color, true);
        // The alert clip plays only when the pin's marker is shown straight away.
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[60], 0f);
        Target tar = new Target(targetPrefab.transform, gUILookAtCurrentTarget, TargetType.MapPin, color);
        mapPinsTargets.Add(tar);
        UltimateSurvivalMod.GameControllerSecond.TargetManager.SpawnIndicator(tar);
    }

    void ShowMapPinTarget()
    {
        if (!CheckGUI())
            return;

        for (int i = 0; i < mapPinsTargets.Count; i++)
        {
            // Only pins without a helmet marker get a new one, and their list entry is replaced by
            // a Target that holds it. Every pin then gets an indicator, reusing an inactive one
            // that matches.
            if (mapPinsTargets[i].GetGUILookAt() == null)
            {
                GUILookAtCurrentTarget gUILookAtCurrentTarget =
            Instantiate(helmetTargetPrefab).GetComponent<GUILookAtCurrentTarget>();
                gUILookAtCurrentTarget.SetTarget(mapPinsTargets[i].GetTargetPoint(), mapPinsTargets[i].GetTargetType());
                gUILookAtCurrentTarget.SetColor(mapPinsTargets[i].Color, true);
                mapPinsTargets[i] = new Target(mapPinsTargets[i].GetTargetPoint(), gUILookAtCurrentTarget, TargetType.MapPin, mapPinsTargets[i].Color);
            }
            UltimateSurvivalMod.GameControllerSecond.TargetManager.SpawnIndicator(mapPinsTargets[i]);
        }
    }

    public void RemoveMapPinTarget(Target targetToRemove)
    {
        UltimateSurvivalMod.GameControllerSecond.TargetManager.RemoveIndicator(targetToRemove.GetTargetPoint());
        // Pins added while hidden have no helmet marker, hence this check.
        if (targetToRemove.GetGUILookAt())
        {
            targetToRemove.GetGUILookAt().RemoveTargetMiniMapPin();
        }
        mapPinsTargets.Remove(targetToRemove);
    }

    public void RemoveMapPinTarget(GameObject targetPrefab)
    {
        // Returning right after the removal keeps the foreach from going on over the list it has
        // just changed.
        foreach (var target in mapPinsTargets)
        {
            if (target.GetTargetPoint().gameObject == targetPrefab)
            {
                RemoveMapPinTarget(target);
                return;
            }
        }
    }

    private void HideMapPinTarget(Target targetToHide)
    {
        // Only the indicator is hidden; the helmet marker and the list entry stay.
        UltimateSurvivalMod.GameControllerSecond.TargetManager.RemoveIndicator(targetToHide.GetTargetPoint());
    }

    /// <summary> 
    /// Sprawdza czy okno gui manegera znacznikow jest włączone
    /// </summary>
    static bool CheckGUI()
    {
        if (!IsHUDVisible())
            return false;

        if (UltimateSurvivalMod.GameControllerSecond.TargetManager.isHiddingTargets)
        {
            return false;
        }

        return true;
    }

    static bool IsHUDVisible()
    {
        // The HUD counts as hidden when a saved visibility flag is false or when the ENABLE_HUD
        // setting is off. The saved flags are read only when the save key exists, so with no saved
        // data this check passes.
        if (ES2.Exists("GameData?tag=settingsVisibleHUDComponents")
                        &&
            !ES2.LoadArray<bool>("GameData?tag=settingsVisibleHUDComponents")[5])
        {
            return false;
        }

        if (!Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD)
        {
            return false;
        }

        _ = MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerHasHelmet;

        return true;
    }

    #endregion

    public void Clear()
    {
        gUILookAtCurrentTargetInChildren.Clear();
        indicatorInChildren.Clear();


        // Helmet markers are looked up under this object, and indicators under the GUIController
        // spawn parent.
        GetComponentsInChildren(gUILookAtCurrentTargetInChildren);
        MonoSingleton<GUIController>.Instance.spownParent.GetComponentsInChildren(indicatorInChildren);

        for (int i = 0; i < indicatorInChildren.Count; i++)
        {
            // Indicators are switched off, not destroyed, so SpawnIndicator can reuse them.
            indicatorInChildren[i].gameObject.SetActive(false);
        }

        foreach (var target in gUILookAtCurrentTargetInChildren)
        {
            target.RemoveTarget();
        }

        TargetList.Clear();
        // Loops over a copy because RemoveMapPinTarget removes from mapPinsTargets.
        foreach (var target in new List<Target>(mapPinsTargets))
        {
            RemoveMapPinTarget(target);
        }
    }

    public void ClearMissionTargets()
    {
        gUILookAtCurrentTargetInChildren.Clear();
        indicatorInChildren.Clear();

        GetComponentsInChildren(gUILookAtCurrentTargetInChildren);
        MonoSingleton<GUIController>.Instance.spownParent.GetComponentsInChildren(indicatorInChildren);



        // Only markers and indicators of the Mission type are touched; other target types stay.
        for (int i = 0; i < indicatorInChildren.Count; i++)
        {
            if (indicatorInChildren[i].GetTargetType() == TargetType.Mission)
                indicatorInChildren[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < gUILookAtCurrentTargetInChildren.Count; i++)
        {
            if (gUILookAtCurrentTargetInChildren[i].GetTargetType() == TargetType.Mission)
                gUILookAtCurrentTargetInChildren[i].RemoveTarget();
        }

        // Runs backwards so RemoveAt does not shift entries not yet visited. Removing index 3 of 5
        // leaves indices 0 to 2, still to visit, unchanged.
        for (int i = TargetList.Count - 1; i >= 0; i--)
        {
            if (TargetList[i].GetTargetType() == TargetType.Mission)
                TargetList.RemoveAt(i);
        }
    }

    public void SpawnIndicator(Target target)
    {
        Transform spownParent = MonoSingleton<GUIController>.Instance.spownParent;

        // Reuses an inactive child whose indicator is already bound to this target point.
        // Otherwise a new indicator is made from the template under the same parent. Each child of
        // spownParent must carry an Indicator.
        for (int i = 0; i < spownParent.childCount; i++)
        {
            Transform child = spownParent.GetChild(i);
            if (!child.gameObject.activeSelf && child.gameObject.GetComponent<Indicator>().Target == target.GetTargetPoint())
            {
                child.GetComponent<Indicator>().Init(target);
                return;
            }
        }
        Instantiate(MonoSingleton<GUIController>.Instance.templateIndicator, MonoSingleton<GUIController>.Instance.spownParent).Init(target);
    }

    List<Indicator> GetInactiveIndicators()
    {
        indicatorInChildren.Clear();

        MonoSingleton<GUIController>.Instance.spownParent.GetComponentsInChildren(indicatorInChildren);
        List<Indicator> inactiveIndicators = new List<Indicator>();

        for (int i = 0; i < indicatorInChildren.Count; i++)
        {
            if (!indicatorInChildren[i].gameObject.activeSelf)
            {
                inactiveIndicators.Add(indicatorInChildren[i]);
            }
        }

        return inactiveIndicators;
    }

    public void RemoveIndicator(Transform target)
    {
        indicatorInChildren.Clear();
        MonoSingleton<GUIController>.Instance.spownParent.GetComponentsInChildren(indicatorInChildren);

        // Every matching indicator is hidden, not just the first, and its colour is cleared.
        for (int i = 0; i < indicatorInChildren.Count; i++)
        {
            if (indicatorInChildren[i].CheckTarget(target))
            {
                indicatorInChildren[i].gameObject.SetActive(false);
                indicatorInChildren[i].ClearColor();
            }
        }
    }

    public void HideAllTargets()
    {
        // The flag is set before the HUD check, so targets count as hidden even when nothing was
        // on screen to remove.
        if (isHiddingTargets)
            return;
        isHiddingTargets = true;

        if (!IsHUDVisible())
            return;

        for (int i = 0; i < TargetList.Count; i++)
        {
            // An error on one entry is logged, and the loop goes on with the rest.
            try
            {
                RemoveIndicator(TargetList[i].GetTargetPoint());
                TargetList[i].GetGUILookAt().RemoveTarget();
            }
            catch
            {
                Debug.LogError("Target manager error");
            }
        }

        // Map pins only lose their indicator; their helmet markers stay.
        foreach (var target in mapPinsTargets)
        {
            HideMapPinTarget(target);
        }
    }


    /// <summary>
    /// Starts as a copy of TargetList and serves as the working list in ShowAllTargets; it is
    /// exposed through TransformToShow.
    /// </summary>
    List<Target> transformToShow = new List<Target>(TargetList);

    public List<Target> TransformToShow => transformToShow;

    [ContextMenu("ShowAllTargets")]
    public void ShowAllTargets()
    {
        // Nothing is shown while the game is paused or while targets are not hidden. If HUD
        // targets are disabled, the hidden flag stays set so a later call can try again.
        if (Time.timeScale == 0f)
            return;

        if (!isHiddingTargets)
            return;

        if (!Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD_TARGETS)
            return;

        // Clearing the flag first lets CheckGUI pass its hidden-targets test.
        isHiddingTargets = false;

        if (!CheckGUI())
        {
            return;
        }

        // TargetList is emptied before re-adding, so the duplicate check in AddNewTransformTarget
        // does not reject each entry. Each entry comes back with new markers and an indicator.
        transformToShow.Clear();
        transformToShow.AddRange(TargetList);
        TargetList.Clear();
        for (int i = 0; i < transformToShow.Count; i++)
        {
            AddNewTransformTarget(transformToShow[i].GetTargetPoint(), transformToShow[i].GetTargetType());
        }
        if (mapPinsTargets.Count > 0)
            ShowMapPinTarget();
    }

    #region UnityCallback

    private void OnDestroy()
    {
        // Empties the static list so its targets are not carried over to the next manager.
        TargetList.Clear();
    }

    #endregion

}
