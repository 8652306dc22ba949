/*
 * An interactable container whose name lives in a TextMeshPro input field. While the player aims
 * at it and isn't dragging anything, the name is shown in a panel, but only when no touchscreen is
 * in use. The name persists through DataManager events. Save writes it under a key built from the
 * world position, or under a single rover key when a rover is connected. Load reads the position
 * key first and deletes that entry, and otherwise falls back to the rover key.
 */
using UnityEngine;
using TMPro;
using UltimateSurvival;

public class ConteinerData: InteractableObject
{
    [SerializeField]
    private TMP_InputField contenerName;

    [SerializeField]
    private ConteinerDataHolder dataHolder;

    public TMP_InputField ContenerName => contenerName;

    /// <summary>
    /// Key prefix; either the position string or "Rover" is appended to it.
    /// </summary>
    readonly string buildingSpecificData = "BuildingSpecificData?tag=Contenery";

    private void Start()
    {
        // Handlers are added in Start and removed in OnDestroy, so a destroyed container stops
        // receiving save and load events.
        DataManager.OnSaveData += Save;
        DataManager.OnLoadFinish += Load;
    }
    private void OnDestroy()
    {
        DataManager.OnSaveData -= Save;
        DataManager.OnLoadFinish -= Load;
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        // No prompt or name panel appears while an object is being dragged.
        if(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        base.OnRaycastStart(player, true);

        // The name panel shows only when no touchscreen is currently in use.
        if (MonoSingleton<Touchscreen>.Instance.lastTouchscreen == null)
        {
            MonoSingleton<HPCirclePanel>.Instance.show(contenerName.text);
        }
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);

        base.OnRaycastUpdate(player, true);

        if (MonoSingleton<Touchscreen>.Instance.lastTouchscreen == null)
        {
            MonoSingleton<HPCirclePanel>.Instance.show(contenerName.text);
        }
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        MonoSingleton<HPCirclePanel>.Instance.hide();
    }

    public void Save()
    {
        try
        {
            if(dataHolder.connectedRover == null)
            {
                // The key uses transform.position.ToString(), so Load finds it only if the
                // container sits at a position that formats to the same string.
                ES2.Save(new ConteinerDataES2(contenerName.text), buildingSpecificData + transform.position.ToString());
            }
            else
            {
                ES2.Save(new ConteinerDataES2(contenerName.text), buildingSpecificData + "Rover");
            }
            
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    public void Load()
    {
        try
        {
            if (ES2.Exists(buildingSpecificData + transform.position.ToString()))
            {
                ConteinerDataES2 data = ES2.Load<ConteinerDataES2>(buildingSpecificData + transform.position.ToString());

                contenerName.text = data.contenerName;
                // The position entry is removed once read; the rover entry at 768 is kept.
                ES2.Delete(buildingSpecificData + transform.position.ToString());
            }
            else if (ES2.Exists(buildingSpecificData + "Rover"))
            {
                ConteinerDataES2 data = ES2.Load<ConteinerDataES2>(buildingSpecificData + "Rover");

                contenerName.text = data.contenerName;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }   
    }    
}
