/*
 * Opens and closes DialogueEditor conversations for one NPC and saves which conversation comes
 * next and whether its trigger object is active. Start fills missing Monitor2 references, then
 * Init subscribes onSave and onLoad to DataManager's save and post-load events when useSave is on,
 * and OnDestroy removes them. OpenConversation plays conversation[dialogue_index] and turns the
 * NPC toward the world camera; EndConversation closes the conversation UI and returns the NPC's
 * gaze to the mouse-look root. Each controller's state is stored under a tag built from its
 * dialogueID.
 */
using DialogueEditor;
using UnityEngine;

public class DialogueController : MonoBehaviour
{
    [SerializeField] private Evlemex.OccupyMars.Dialogue.NPCIdManager npcIDManager;

    [SerializeField] private bool useSave = true;


    [SerializeField] private DialogueEditor.NPCConversation[] conversation;
    [SerializeField] private GameObject conversationTrigger;
    public int dialogue_index;

    public bool hasAnActiveTrigger;

    [SerializeField] private NPC_AnimatorController animatorController;
    [SerializeField] private DummyAI.DummyAnimationController animatorControllerOld;

    [SerializeField] private int dialogueID;

    /// <summary>
    /// Guards Init so the DataManager handlers are added once, even if Init is also called from
    /// outside after Start.
    /// </summary>
    private bool initialised = false;
    [SerializeField] Monitor2 monitor;

    public bool UseSave { get => useSave; set => useSave = value; }
    public int DialogueID { get => dialogueID; set => dialogueID = value; }
    public Evlemex.OccupyMars.Dialogue.NPCIdManager NpcIDManager { get => npcIDManager; set => npcIDManager = value; }

    void Start()
    {
        MonitorSetup();
        Init();
    }

    public void Init()
    {
        if (!initialised)
        {
            initialised = true;

            if (useSave)
            {
                DataManager.OnSaveData += onSave;
                DataManager.OnLoadDataAfter3xBuildings += onLoad;
            }
        }
    }

    public void OpenConversation()
    {    
        // The newer animator controller takes precedence; the older one is used only when the
        // newer is unassigned, and with neither the conversation still starts.
        if (animatorController != null)
        {
            ConversationManager.Instance.currentNPC = animatorController;
            animatorController.SetLookingAtPoint(UltimateSurvival.GameController.WorldCamera.transform);
        }
        else if (animatorControllerOld != null)
        {
            ConversationManager.Instance.currentNPC_old = animatorControllerOld;
            animatorControllerOld.SetLookingAtPoint(UltimateSurvival.GameController.WorldCamera.transform);
        }

        // dialogue_index must be a valid index into conversation; it changes through
        // SetConversationIndex or a loaded save.
        ConversationManager.Instance.StartConversation(conversation[dialogue_index]);
        ConversationManager.Instance.SetReferences(monitor);
    }

    public void EndConversation()
    {
        ConversationManager.Instance.EndConversation();
        ConversationManager.Instance.TurnOffUI();
        ConversationManager.Instance.BackOnMonitor2();

        if (animatorController != null)
        {
            // Clears the NPC reference that OpenConversation handed to ConversationManager.
            DialogueEditor.ConversationManager.Instance.currentNPC = null;
            animatorController.SetLookingAtPoint(UltimateSurvival.MouseLook.Instance.LookRoot);
        } 
        else if (animatorControllerOld != null)
        {
            DialogueEditor.ConversationManager.Instance.currentNPC_old = null;
            animatorControllerOld.SetLookingAtPoint(UltimateSurvival.MouseLook.Instance.LookRoot);
        }
    }

    public void SetConversationIndex(int index)
    {
        dialogue_index = index;
    }

    private void MonitorSetup()
    {
        // A Monitor2 must be assigned or present on this GameObject, since the checks below
        // dereference it.
        if(monitor == null)
        {
            monitor = GetComponent<Monitor2>();
        }

        // Only empty slots are filled, so references set in the inspector win over the
        // ConversationManager defaults.
        if (monitor.changePanelToEnable == null)
        {
            monitor.changePanelToEnable = ConversationManager.Instance.ChangePanel;
        }

        if (monitor.canvasToEnableRaycast == null)
        {
            monitor.canvasToEnableRaycast = ConversationManager.Instance.GraphicRaycaster;
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added (useSave off) leaves a C# event unchanged, so
        // this can run unconditionally.
        DataManager.OnSaveData -= onSave;
        DataManager.OnLoadDataAfter3xBuildings -= onLoad;
    }

    private void CheckIfHasTrigger()
    {
        // Ends true only when a trigger is assigned and its own active flag is set; activeSelf
        // ignores inactive parents.
        if (conversationTrigger != null)
        {
            if (conversationTrigger.gameObject.activeSelf == true)
            {
                hasAnActiveTrigger = true;
            }
            else
            {
                hasAnActiveTrigger = false;
            }
        }
        else
        {
            hasAnActiveTrigger = false;
        }
    }

    #region serialization

    void onSave()
    {
        try
        {
            // Refreshes hasAnActiveTrigger first because the DialogueControllerES2 constructor
            // copies the field as it stands.
            CheckIfHasTrigger();

            // For dialogueID 7 the tag is "Dialogue7"; controllers with the same ID read and write
            // the same entry.
            string tag = "Dialogue" + dialogueID.ToString();

            DialogueControllerES2 myData = new DialogueControllerES2(this);
            ES2.Save(myData, "BuildingSpecificData?tag=" + tag);
        }
        catch (System.Exception e)
        {
            // Logged and swallowed so the exception does not propagate into the DataManager event
            // and stop later subscribers.
            Debug.LogError($"Exception caught: {e.Message}");
            Debug.LogError($"Stack Trace: {e.StackTrace}");
        }
    }

    public void onLoad()
    {
        string tag = "";

        try
        {
            tag = "Dialogue" + dialogueID.ToString();

            // With no saved entry, dialogue_index and the trigger keep their scene values.
            if (ES2.Exists("BuildingSpecificData?tag=" + tag))
            {
                Load(tag);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Exception caught: {e.Message}");
            Debug.LogError($"Stack Trace: {e.StackTrace}");
        }
    }

    void Load(string id)
    {
        DialogueControllerES2 tempData = ES2.Load<DialogueControllerES2>("BuildingSpecificData?tag=" + id);

        dialogue_index = tempData.indexToSave;

        hasAnActiveTrigger = tempData.hasActiveTrigger;
        // With no trigger assigned, only the saved flag is restored and nothing is toggled.
        if (hasAnActiveTrigger == true && conversationTrigger != null)
        {
            conversationTrigger.SetActive(true);
        }
        else if(hasAnActiveTrigger == false && conversationTrigger != null)
        {
            conversationTrigger.SetActive(false);
        }
       
    }

    #endregion

}
