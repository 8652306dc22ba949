/*
 * Swaps the mouse cursor for a repair texture and registers itself as a cancelable UI element, so
 * a cancel input restores the cursor captured at Awake. Awake must run before EnableRepairCursor,
 * because the repair cursor is built there with the default cursor's hotspot and mode.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UltimateSurvival.GUISystem;

/// <summary>
/// Switches between the default cursor and the repair cursor.
/// </summary>
public class RepairCursor : MonoBehaviour, IUICancelElement
{
    [SerializeField] private Texture2D repairCursorTexture;

    public int quequeLevel;

    private Devdog.General.CursorIcon defaultCursor;
    private Devdog.General.CursorIcon repairCursor;

    private void Awake()
    {
        defaultCursor = Devdog.General.CursorIcon.current;
        repairCursor = new Devdog.General.CursorIcon(repairCursorTexture, defaultCursor.hotspot, defaultCursor.cursorMode);
    }

    public virtual void EnableRepairCursor()
    {
        repairCursor.Enable();
        // Adding only if absent means repeated enables leave a single queue entry at quequeLevel.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, quequeLevel);
    }

    public virtual void DisableRepairCursor()
    {
        defaultCursor.Enable();
    }

    public bool OnCancel(out bool removeElement)
    {
        // Reports the cancel as handled and asks to be removed from the queue, so one cancel ends
        // repair mode.
        removeElement = true;
        DisableRepairCursor();
        return true;
    }

    public void OnCancelForce()
    {
        bool b; 
        OnCancel(out b);
    }

    public bool OnScrollHorizontal(float value)
    {
        return false;
    }

    public bool OnScrollVertical(float value)
    {
        return false;
    }

    public GameObject GetFirstSelected()
    {
        return null;
    }

    public bool CheckConditions(Slot slot)
    {
        return slot.CanBeRepaired();
    }
}
