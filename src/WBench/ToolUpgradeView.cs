/*
 * Panel for a tool upgrade in progress that reacts to the player's aim like the assembly panel.
 * Init shows the name, icon and current and next level, and zeroes the bar; UpdateProgress moves
 * the bar. The raycast overrides grow and shrink the panel through animator triggers, except while
 * the player is dragging.
 */
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
    public class ToolUpgradeView : InteractableObject
    {
        public TextMeshProUGUI itemName;
        public TextMeshProUGUI actualLevel;
        public TextMeshProUGUI upgradedLevel;
        public TextMeshProUGUI progressText;
        public Image progressBar;
        public Image itemIcon;
        public Animator panelAnimator;
        /// <summary>
        /// Cleared by Init; nothing else here reads or sets it.
        /// </summary>
        public bool entered;

        public void Init(string itemName, int level, Sprite toolIcon)
        {
            this.itemName.text = itemName;
            // Rich text labels: level 3 shows Level 3 in red and Level 4 in green.
            actualLevel.text = $"Level <color=red>{level}</color>";
            upgradedLevel.text = $"Level <color=green>{level + 1}</color>";
            this.progressBar.fillAmount = 0;
            this.itemIcon.sprite = toolIcon;
            this.entered = false;
        }

        public void UpdateProgress(float progress)
        {
            progressBar.fillAmount = progress;
            // Same percent text as the assembly panel: 0.5 shows 50%, and 0 shows just %.
            progressText.text = (progress * 100).ToString("#") + "%";
        }

        public void ShowFinishPanel()
        {
            gameObject.SetActive(false);
        }

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }
            base.OnRaycastStart(player, true);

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
            // Recolors the first crosshair message to match whether interaction is allowed.
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);

            panelAnimator.ResetTrigger("MakeBigger");
            panelAnimator.SetTrigger("MakeSmaller");
        }
    }
}
