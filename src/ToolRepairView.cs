/*
 * Drives a world-space panel for a tool under repair. Init fills in the name, the icon and the
 * localized in-progress text and clears the bar. UpdateProgress sets the bar and the percentage.
 * The raycast callbacks enlarge the panel while the player looks at it and shrink it when they
 * look away.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UltimateSurvival;

public class ToolRepairView : InteractableObject
{
    public TextMeshProUGUI itemName, progressText, reparingProccesText;
    public Image progressBar, itemIcon;
    public Animator panelAnimator;

    public void Init(string itemName,Sprite toolIcon)
    {
        this.itemName.text = itemName;
        progressBar.fillAmount = 0;

        itemIcon.sprite = toolIcon;
        reparingProccesText.text = Language.Get(KeyTranslation.RepairInProgressWorkbench);
    }

    public void ShowRepairToolFinishPanel()
    {
        gameObject.SetActive(false);
    }

    public void UpdateProgress(float progress)
    {
        progressBar.fillAmount = progress;
        // Progress is a fraction, so 0.456 shows as 46%.
        progressText.text = (progress * 100).ToString("#") + "%";
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        // Does nothing while the player is dragging an object.
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        // Passes true to the base instead of the allowInteraction value it received.
        base.OnRaycastStart(player, true);

        panelAnimator.ResetTrigger("MakeSmaller");
        panelAnimator.SetTrigger("MakeBigger");
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        base.OnRaycastUpdate(player, allowInteraction);
        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        panelAnimator.ResetTrigger("MakeBigger");
        panelAnimator.SetTrigger("MakeSmaller");
    }
}
