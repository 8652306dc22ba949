using System;
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// The crafting queue: one active order (m_ActiveElement) and up to m_MaxElements waiting ones (m_Queue, the next one
    /// last). An order is taken only when the inventory holds the recipe's items for its whole amount.
    /// </summary>
    public class CraftingQueue : MonoBehaviour
    {
        [SerializeField] protected ItemContainer m_Inventory;
        [SerializeField] protected ItemContainer m_FromInventory;
        [SerializeField] protected QueueElement m_QueueElementTemplate;
        [SerializeField] protected Transform m_QueueParent;
        [SerializeField] protected int m_MaxElements = 10;

        public QueueElement m_ActiveElement;
        public List<QueueElement> m_Queue = new List<QueueElement>();

        protected List<QueueElement> queueElements = new List<QueueElement>();

        /// <summary>Sent with every order that was queued.</summary>
        public Message<CraftData> CraftingStarted = new Message<CraftData>();

        /// <summary>True when the inventory holds every required item for the amount.</summary>
        public bool HasRequiredItems(CraftData craftData)
        {
            if (craftData == null || craftData.Result == null || craftData.Result.Recipe == null || m_Inventory == null)
                return false;
            foreach (var required in craftData.Result.Recipe.RequiredItems)
                if (m_Inventory.GetItemCount(required.Name) < required.Amount * craftData.Amount)
                    return false;
            return true;
        }

        public virtual bool Try_CraftItem(CraftData craftData, bool loadFromSave = false, List<Printer3DPanel.ReqSmallItem> reqSmallItem = null, List<int> resourcesReq = null, bool matuseUsed = false)
        {
            int count = m_Queue.Count + (m_ActiveElement != null ? 1 : 0);
            if (count >= m_MaxElements || (!loadFromSave && !HasRequiredItems(craftData)))
                return false;

            var element = Instantiate(m_QueueElementTemplate, m_QueueParent != null ? m_QueueParent : transform);
            element.gameObject.SetActive(true);
            element.Initialize(craftData, m_Inventory);
            if (loadFromSave)
                element.SetRequestedElements(reqSmallItem, resourcesReq, matuseUsed);
            element.Cancel.AddListener(new Action<QueueElement>(On_CraftingCanceled));

            if (m_ActiveElement == null)
            {
                m_ActiveElement = element;
                element.Complete.AddListener(new Action(StartNext));
                element.StartCrafting();
            }
            else
                InsertToQueue(element);

            CraftingStarted.Send(craftData);
            return true;
        }

        /// <summary>Makes the next waiting order the active one (or clears the active one when none waits).</summary>
        protected virtual void StartNext()
        {
            if (m_Queue.Count == 0)
            {
                m_ActiveElement = null;
                return;
            }
            var next = m_Queue[m_Queue.Count - 1];
            RemoveFromQueue(next);
            m_ActiveElement = next;
            next.Complete.AddListener(new Action(StartNext));
            next.StartCrafting();
        }

        protected virtual void On_CraftingCanceled(QueueElement queueElement)
        {
            if (m_Queue.Contains(queueElement))
                RemoveFromQueue(queueElement);
            if (queueElement == m_ActiveElement)
                StartNext();
        }

        /// <summary>New orders go to the front of the list; the last one is the next to start.</summary>
        protected virtual void InsertToQueue(QueueElement newElement)
        {
            m_Queue.Insert(0, newElement);
            newElement.transform.SetAsLastSibling();
        }

        protected virtual void RemoveFromQueue(QueueElement removingElement)
        {
            m_Queue.Remove(removingElement);
        }
    }
}
