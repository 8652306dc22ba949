using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// One order in a crafting queue. Initialize takes the recipe's items for the whole amount from the inventory; crafting
    /// then makes the items one recipe duration each (the progress bar shows the current one) and puts them into the
    /// inventory. Cancelling hands back the items of what was not made yet. Complete is sent when all is made, Cancel on a cancel.
    /// </summary>
    public class QueueElement : MonoBehaviour
    {
        public Message<QueueElement> Cancel = new Message<QueueElement>();
        public Message Complete = new Message();

        [SerializeField] protected Image m_Icon;
        [SerializeField] public Image m_ProgressBar;
        /// <summary>The order's cancel button (its click is wired to CancelCrafting in the element's prefab).</summary>
        [SerializeField] public Button m_CancelButton;

        public CraftData m_CraftData;

        protected ItemContainer m_Inventory;
        protected ItemContainer m_FromInventory;
        protected ItemData m_Result;
        protected int m_AmountToCraftRemained;
        protected bool m_Initialized;
        protected Coroutine printingCoroutine;

        // What a printer took for this order (small items by id and amount, raw resources by index), kept so a cancel gives it back.
        protected List<Printer3DPanel.ReqSmallItem> reqSmallItem;
        protected List<int> resourcesReq;
        protected bool matuseUsed;

        public List<Printer3DPanel.ReqSmallItem> ReqSmallItem => reqSmallItem;
        public List<int> ResourcesReq => resourcesReq;
        public bool MatuseUsed => matuseUsed;

        public void SetRequestedElements(List<Printer3DPanel.ReqSmallItem> reqSmallItem, List<int> resourcesReq, bool matuseUsed)
        {
            this.reqSmallItem = reqSmallItem;
            this.resourcesReq = resourcesReq;
            this.matuseUsed = matuseUsed;
        }

        /// <summary>Takes the required items for the whole amount from the inventory (once).</summary>
        public virtual void Initialize(CraftData craftData, ItemContainer inventory)
        {
            if (m_Initialized)
                return;
            m_Inventory = inventory;
            m_FromInventory = inventory;
            m_CraftData = craftData;
            m_Result = craftData.Result;
            m_AmountToCraftRemained = craftData.Amount;
            if (m_Icon != null && m_Result != null)
                m_Icon.sprite = m_Result.Icon;
            if (m_ProgressBar != null)
                m_ProgressBar.fillAmount = 0f;

            if (m_Inventory != null && m_Result != null && m_Result.Recipe != null)
                foreach (var required in m_Result.Recipe.RequiredItems)
                    m_Inventory.RemoveItems(required.Name, required.Amount * craftData.Amount);
            m_Initialized = true;
        }

        public virtual void StartCrafting()
        {
            if (!m_Initialized)
                return;
            printingCoroutine = StartCoroutine(C_Update(m_CraftData, m_Inventory));
        }

        /// <summary>Makes the items one after another and puts each into the inventory.</summary>
        public virtual IEnumerator C_Update(CraftData craftData, ItemContainer inventory)
        {
            float duration = craftData.Result.Recipe != null ? craftData.Result.Recipe.Duration : 0f;
            while (m_AmountToCraftRemained > 0)
            {
                float elapsed = 0f;
                while (elapsed < duration)
                {
                    elapsed += Time.deltaTime;
                    if (m_ProgressBar != null)
                        m_ProgressBar.fillAmount = Mathf.Clamp01(elapsed / duration);
                    yield return null;
                }
                if (inventory != null)
                    inventory.TryAddItem(new SavableItem(craftData.Result, 1));
                m_AmountToCraftRemained--;
                if (m_ProgressBar != null)
                    m_ProgressBar.fillAmount = 0f;
            }
            printingCoroutine = null;
            Complete.Send();
            Destroy(gameObject);
        }

        /// <summary>Stops crafting, gives back the items of what was not made and removes the order.</summary>
        public virtual void CancelCrafting()
        {
            if (printingCoroutine != null)
            {
                StopCoroutine(printingCoroutine);
                printingCoroutine = null;
            }
            GiveBackRemaining();
            Cancel.Send(this);
            Destroy(gameObject);
        }

        /// <summary>Removes an order that has not started; its items go back to the inventory.</summary>
        public virtual void RemoveFromCraftingList()
        {
            GiveBackRemaining();
            Cancel.Send(this);
            Destroy(gameObject);
        }

        protected void GiveBackRemaining()
        {
            var inventory = m_FromInventory != null ? m_FromInventory : m_Inventory;
            if (inventory == null || m_Result == null || m_Result.Recipe == null || m_AmountToCraftRemained <= 0)
                return;
            foreach (var required in m_Result.Recipe.RequiredItems)
                inventory.TryAddItem(required.Name, required.Amount * m_AmountToCraftRemained);
        }
    }
}
