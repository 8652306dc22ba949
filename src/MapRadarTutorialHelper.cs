/*
 * Scene component that prepares the map tutorial and gives the steps shared access to the base
 * panel, base map, test pin and target building. Start takes the panel from the game controller,
 * sets every build-by-step object to max and clears existing pins. It then resets the zoom,
 * damages the target building and moves the tutorial panels to the side. Steps fetch this
 * component from the tutorial object and call its pin, lookup and delayed-message helpers.
 */
using Evlemex.OccupyMars.Minimap;
using System.Collections;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using DamageType = UltimateSurvival.EntityEventHandler.DamageType;

public class MapRadarTutorialHelper : MonoBehaviour
{
    /// <summary>
    /// Updated by the OnStatusChange subscription made in Start.
    /// </summary>
    public bool currentMapStatus;
    public BasePanel basePanel;
    public BaseMap baseMap;
    public bool isHold;
    [HideInInspector] public MapPin createdPin;

    public PieceVitals targetBuilding;
    // Start is called before the first frame update
    void Start()
    {
        basePanel = MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.BasePanel;
        baseMap = basePanel.BaseMap;
        basePanel.OnStatusChange += OnMapStatusChange;

        foreach (BuildStepByStep bt in FindObjectsOfType<BuildStepByStep>())
        {
            bt.setToMax();
        }
        foreach (MapPin pin in basePanel.BaseMap.MapPins)
        {
            basePanel.BaseMap.RemovePin(pin);
        }
        baseMap.ZoomMap(-100);
        baseMap.ZoomMap(28);

        // Deals 80% of max health as explosion damage: with m_MaxHealth 500, the change is -400.
        targetBuilding.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-targetBuilding.m_MaxHealth * 0.8f, null, Vector3.zero, Vector3.zero, 0), DamageType.Explosion, false);
        MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.TutorialPanels.SwitchToSide(true);
    }
    public void OnMapStatusChange(bool status)
    {
        currentMapStatus = status;
    }

    public void InitTestPin()
    {
        // The pin is placed at this helper's own position. Its yellow tracking color is set on the
        // field, on the pin's track status and in the map's tracking.
        createdPin = basePanel.BaseMap.CreatePin(transform.position, KeyTranslation.Calcium, true);
        createdPin.TrackButtonColor = TrackButtonColor.YELLOW;
        createdPin.SetTrackStatus(TrackButtonColor.YELLOW);
        basePanel.BaseMap.TrackPin(createdPin, TrackButtonColor.YELLOW);
    }
    public Image FindButtonImage(string BasePanelObjectName)
    {
        // Matches exact GameObject names among basePanel and its children, returning the first
        // match's Image, or null when nothing matches.
        foreach (Transform t in basePanel.GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name == BasePanelObjectName)
            {
                return t.GetComponent<Image>();
            }
        }
        return null;
    }
    public IEnumerator ShowWithDelay(KeyTranslation key)
    {
        // Waits on real time, so the delay passes even when the time scale is 0.
        if (!MonoSingleton<PlayerTouchscreen>.Instance.canChange)
        {
            yield return new WaitForSecondsRealtime(2);
        }    
        else
        {
            yield return new WaitForSecondsRealtime(0.5f);
        }    
        MonoSingleton<PlayerTouchscreen>.Instance.ShowTutorialPanel(key);
    }

}
