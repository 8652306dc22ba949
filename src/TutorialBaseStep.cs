/*
 * Defines the shared lifecycle of one tutorial step kept as a ScriptableObject asset. A controller
 * calls one of the two Init overloads. Each stores the controller as listener, optionally plays an
 * AI voice clip, shows the step's mission text through the notification controller, and then calls
 * UpdateText so subclasses can refine it. Subclasses decide completion in CheckFinishCondition.
 * OnStepFinished then clears the step's target marker and reports back to the listener, which it
 * expects an earlier Init to have set.
 */
using cakeslice;
using Evlemex.OccupyMars;
using Pyramid.SignalSystem;
using Evlemex.OccupyMars.UI.Notification;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Pyramid.PlayFab;
using TMPro;
using Pyramid.States;
using Evlemex.OccupyMars.Player;
using ES3Types;
using static IK_Legs;
using m17.Pathfinding.Structures;

public abstract class TutorialBaseStep : ScriptableObject
{
    #region MAIN_INFORMATION 
    // Main reference to texting panel and controller + finish the step
    public NewTutorialController listener;

    // Text for appearing in panel (head)
    [SerializeField] protected KeyTranslation missionMessage;

    // If it will be other message by gamepad
    [SerializeField] protected bool useDifferentMessageOnGamepad;
    /// <summary>
    /// Used only when useDifferentMessageOnGamepad is set; MissionMessage chooses between the two.
    /// </summary>
    [SerializeField] protected KeyTranslation missionMessageGamepad;

    // Another message (body)
    [SerializeField] protected KeyTranslation missionMessage2;

    [HideInInspector] public GameObject tutorialObject;
    #endregion

    #region MESSAGES_OUTLINES
    // Outline for framing the tutorial object
    protected Outline tutorialObjectOutline;
    protected int previousOutlineColor = 0;
    #endregion

    #region REFRESH
    [SerializeField] private bool refreshOnInputDeviceChange;
    [SerializeField] private bool refreshOnBindChange;
    #endregion

    #region AI_SOUNDS
    [SerializeField] private bool UseAiSound;
    [SerializeField] private AudioClip AiSound;
    #endregion

    #region METHODS
    #region SEPARATE_FUNCTIONS
    #region XBOX_CONTROLLER
    /// <summary>
    /// Returns the gamepad text only when three things hold: the flag is set, a PadDetector
    /// instance exists, and the last used Rewired device is a Joystick. A keyboard, mouse or
    /// missing detector falls back to missionMessage.
    /// </summary>
    public KeyTranslation MissionMessage
    {
        get
        {
            // You don't have to use it, but if you want on gamepad special message - here it is
            if (useDifferentMessageOnGamepad && PadDetector.Instance && PadDetector.Instance.GetLastUsedDevice().type == Rewired.ControllerType.Joystick)
                return missionMessageGamepad;

            return missionMessage;
        }
    }


    public KeyTranslation MissionMessage2
    {
        get
        {
            return missionMessage2;
        }
    }

    #region REFRESHES
    /// <summary>
    /// Exposes the serialized refresh flags for other code to read or change at run time; nothing
    /// in this class reads them itself.
    /// </summary>
    public bool RefreshOnInputDeviceChange
    {
        get
        {
            return refreshOnInputDeviceChange;
        }
        set
        {
            refreshOnInputDeviceChange = value;
        }
    }

    public bool RefreshOnBindChange
    {
        get
        {
            return refreshOnBindChange;
        }
        set
        {
            refreshOnBindChange = value;
        }
    }
    #endregion
    #endregion
    #endregion

    // START AND STOP OF STEPS

    #region TUTORIAL_OBJECTS
    public virtual void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // A null object keeps any previous tutorialObject. A non-null one is also registered with
        // TargetManager as a Mission target, which OnStepFinished removes again.
        if (tutorialObject != null)
        {
            this.tutorialObject = tutorialObject;
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(tutorialObject.transform, TargetType.Mission);
        }
        // A null listener leaves the existing one in place rather than clearing it.
        if (listener != null)
        {
            this.listener = listener;
        }

        if (UseAiSound)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.alertsSounds, AiSound);
        }

        // The base message is shown first and UpdateText runs after it, so an override can replace
        // or extend what was just shown.
        MonoSingleton<NotificationController>.Instance.ShowMission(MissionMessage, false);
        UpdateText();
    }

    public virtual void DeInit()
    {
    }
    #endregion

    #region TUTORIAL_NEW_SYSTEM
    public virtual void Init(NewTutorialController listener)
    {
        // Unlike the other overload, this one takes no object and clears the mission targets left
        // by earlier steps before anything else.
        MonoSingleton<TargetManager>.Instance.ClearMissionTargets();

        if (listener != null)
        {
            this.listener = listener;
        }

        if (UseAiSound)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.alertsSounds, AiSound);
        }

        MonoSingleton<NotificationController>.Instance.ShowMission(MissionMessage, false);
        UpdateText();
    }
    #endregion

    #region MISC_FUNCTIONS
    public virtual void UpdateText()
    { }

    public virtual bool UpdateQuestDisplayerText()
    {
        return false;
    }

    public virtual void UpdateStep()
    { }

    public virtual void OnStepFinished()
    {
        if (tutorialObject != null)
        {
            TargetManager.RemoveTransformTarget(tutorialObject.transform);
        }
        tutorialObject = null;

        // On the last room the go-to-next message is shown before the listener hears of the
        // finish.
        if (listener.lastRoom)
        {
            MonoSingleton<NotificationController>.Instance.ShowMission(KeyTranslation.TutGoToNext, false);
        }

        Debug.Log("Tutorial step finished :: " + name);

        // Called last, after the marker and tutorialObject are cleared, so the listener receives
        // an already torn-down step.
        listener.OnStepFinished(this);
    }

    public abstract bool CheckFinishCondition();

    /// <summary>
    /// Scans the hotbar in slot order and returns the 1-based slot label of the first holder whose
    /// item name matches exactly. For example, a match at list index 2 returns "3", and no match
    /// returns an empty string.
    /// </summary>
    protected string ItemHotbarNumber(string itemName)
    {
        List<ItemHolder> itemHolders = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemHolderList();
        for (var i = 0; i < itemHolders.Count; i++)
        {
            if (itemHolders[i].HasItem && itemName == itemHolders[i].CurrentItem.Name)
            {
                return (i + 1).ToString();
            }
        }

        return "";
    }
    #endregion
    #endregion
}
