/*
 * Panel showing a tool assembly in progress that also reacts to the player's aim. Init fills the
 * name, icon and translated status text and zeroes the bar, and UpdateProgress moves the bar. The
 * raycast overrides grow the panel while it is aimed at and shrink it afterwards; aim start and
 * update are ignored while the player is dragging an object.
 */
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class ToolAssemblyView : InteractableObject
    {
        public TextMeshProUGUI itemName;
        public TextMeshProUGUI progressText;
        public TextMeshProUGUI assemblyProccesText;
        public Image progressBar;
        public Image itemIcon;
        public Animator panelAnimator;

        public void Init(string itemName, Sprite toolIcon)
        {
            this.itemName.text = itemName;
            this.progressBar.fillAmount = 0;
            this.itemIcon.sprite = toolIcon;
            this.assemblyProccesText.text = Language.Get(KeyTranslation.RepairInProgressWorkbench);
        }

        public void ShowAssemblyToolFinishPanel()
        {
            gameObject.SetActive(false);
        }

        public void UpdateProgress(float progress)
        {
            progressBar.fillAmount = progress;
            // Progress is a 0-to-1 fraction: 0.456 shows 46%, while 0 shows only % because the #
            // format prints nothing for zero.
            progressText.text = (progress * 100).ToString("#") + "%";
        }

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            // Always passes true, so the base class sees interaction as allowed whatever the
            // caller passed.
            base.OnRaycastStart(player, true);

            // The opposite trigger is reset first so a pending shrink cannot fire after the grow.
            panelAnimator.ResetTrigger("MakeSmaller");
            panelAnimator.SetTrigger("MakeBigger");
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }

            base.OnRaycastUpdate(player, allowInteraction);
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        /// <summary>
        /// No drag check here, so the panel shrinks even if the aim ends during a drag.
        /// </summary>
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);

            panelAnimator.ResetTrigger("MakeBigger");
            panelAnimator.SetTrigger("MakeSmaller");
        }
    }
}
