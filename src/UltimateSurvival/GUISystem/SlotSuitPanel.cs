/*
 * Shows a danger or safe frame sprite for a suit slot, chosen from the item held by the referenced
 * Slot; Slot.Refresh calls RefreshSuitSlot after updating itself.
 */
using UnityEngine;
using UnityEngine.UI;


namespace UltimateSurvival.GUISystem
{
    public class SlotSuitPanel : MonoBehaviour
    {
       

        [SerializeField] Slot currentSlot;

        [Header("Suit Slot references")]
        [SerializeField] private Sprite dangerValueSprite = null;
        [SerializeField] private Sprite safeValueSprite = null;
        [SerializeField] private Image slotImage=null;

        #region Main Functions
        public void RefreshSuitSlot()
        {
            // An empty slot shows the danger sprite.
            if (currentSlot.CurrentItem == null)
            {
                this.slotImage.sprite = dangerValueSprite;
                return;
            }

  


            if (this.currentSlot.CurrentItem.HasProperty("Durability"))
            {

                // A durability ratio below 0.25 is danger. For example, 20/100 = 0.2 shows danger,
                // while exactly 0.25 shows safe.
                if (this.currentSlot.CurrentItem.GetPropertyValue("Durability").Float.Ratio < 0.25f)
                {
                    this.slotImage.sprite = dangerValueSprite;
                    return;
                }

                this.slotImage.sprite = safeValueSprite;
                return;
            }
            else
            {
                // Items without Durability are safe unless named exactly "Broken Space Helmet".
                if (this.currentSlot.CurrentItem.Name.Equals("Broken Space Helmet"))
                {
                    this.slotImage.sprite = dangerValueSprite;
                    return;
                }

                this.slotImage.sprite = safeValueSprite;
                return;
            }
            

        }
        #endregion
    }
}
