/*
 * Runs a device crafting queue: one active element built from activeElemTemplate, plus waiting
 * elements in m_Queue. Try_CraftItem first checks printer inventory space, then either starts the
 * craft at once or queues it. StartNext promotes a waiting element whenever the active one
 * completes or is cancelled. Every insert or removal resizes the queue grid from the height saved
 * in Awake. OnEndStartNext is a hook for when nothing is left to start.
 */
using System;
using System.Collections.Generic;
using static Printer3DPanel;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class CraftingQueueCustomDevice : CraftingQueue
{
    public CraftingListRecipeAvailable craftingList;

    public AudioClip[] audioList;
    protected AudioSource mAudioSource;

    [SerializeField] protected QueueElementCustomDevice activeElemTemplate;
    [SerializeField] protected GridLayoutGroup elementsGridLayoutGroup;
    [SerializeField] protected RectTransform elementsGridLayoutGroupRectTransform;
    /// <summary>
    /// Number of queued elements that fit in the starting height; the grid only grows beyond this.
    /// </summary>
    [SerializeField] protected int minElementsInGrid = 6;

    protected float startingHeight;

    /// <summary>
    /// Raised when the result cannot fit in the printer inventory; Try_CraftItem then returns false
    /// without touching the queue.
    /// </summary>
    public event Action NotEnoughSpaceInPrinterInventory;

    void Awake()
    {
        mAudioSource = GetComponent<AudioSource>();
        // Captured before any insert, because ChangeRectTransformSizeOfQueue always sizes relative
        // to this height.
        startingHeight = elementsGridLayoutGroupRectTransform.sizeDelta.y;
    }

    /// <summary>
    /// This function try to craft item if there is a free space in item queue and if there is a free space in item inventory
    /// </summary>
    /// <param name="craftData">information about player inventory</param>
    /// <param name="loadFromSave">if the information are loaded from save</param>
    /// <param name="reqSmallItem">list of small items which are required to add to item inventory</param>
    /// <param name="resourcesReq">resources which are required for the crafting</param>
    /// <param name="matuseUsed">if mattress multiplier is used</param>
    /// <returns></returns>
    public override bool Try_CraftItem(CraftData craftData, bool loadFromSave = false, List<ReqSmallItem> reqSmallItem = null, List<int> resourcesReq = null, bool matuseUsed = false)
    {
        if(!activeElemTemplate.CheckIfAmountCanBeInPrinterInventory(craftData))
        {
            NotEnoughSpaceInPrinterInventory?.Invoke();
            return false;
        }

        queueElements.Clear();
        // Refilled from the child objects on every call, so the count reflects the objects that
        // exist right now.
        GetComponentsInChildren(queueElements);
        int queueElementCount = queueElements.Count;
        if (queueElementCount < m_MaxElements)
        {
            // No element under this object, so the new craft becomes the active element and starts
            // immediately. The clone copies the template's parent and local transform.
            if (queueElementCount == 0)
            {
                //crafting queue is empty
                //m_ActiveElement gets the craft data
                QueueElementCustomDevice queueElementCustomDevice = Instantiate(activeElemTemplate);
                queueElementCustomDevice.gameObject.SetActive(true);
                queueElementCustomDevice.transform.SetParent(activeElemTemplate.transform.parent);
                queueElementCustomDevice.transform.localPosition = activeElemTemplate.transform.localPosition;
                queueElementCustomDevice.transform.localRotation = activeElemTemplate.transform.localRotation;
                queueElementCustomDevice.transform.localScale = activeElemTemplate.transform.localScale;
                queueElementCustomDevice.InitializeFromTo(craftData, m_Inventory, m_FromInventory, true);

                if (loadFromSave)
                {
                    queueElementCustomDevice.SetRequestedElements(reqSmallItem, resourcesReq, matuseUsed);
                }

                // Complete is wired to StartNext, which chains the queue: each finished element
                // starts the next one.
                queueElementCustomDevice.Cancel.AddListener(new Action<QueueElement>(On_CraftingCanceled));
                queueElementCustomDevice.StartCrafting();
                queueElementCustomDevice.Complete.AddListener(new Action(StartNext));
                m_ActiveElement = queueElementCustomDevice;
            }
            else
            {
                //there are elements in queue
                //it will insert new element to the last place of queue
                QueueElementCustomDevice queueElementCustomDevice2 = Instantiate((QueueElementCustomDevice)(object)m_QueueElementTemplate);
                queueElementCustomDevice2.gameObject.SetActive(true);
                queueElementCustomDevice2.transform.SetParent(m_QueueParent);
                queueElementCustomDevice2.transform.localPosition = m_QueueElementTemplate.transform.localPosition;
                queueElementCustomDevice2.transform.localRotation = m_QueueElementTemplate.transform.localRotation;
                queueElementCustomDevice2.transform.localScale = m_QueueElementTemplate.transform.localScale;
                queueElementCustomDevice2.InitializeFromTo(craftData, m_Inventory, m_FromInventory, true);

                if (loadFromSave)
                {
                    queueElementCustomDevice2.SetRequestedElements(reqSmallItem, resourcesReq, matuseUsed);
                }

                queueElementCustomDevice2.Cancel.AddListener(new Action<QueueElement>(On_CraftingCanceled));
                InsertToQueue(queueElementCustomDevice2);
            }

            // Returns true whenever the count was below m_MaxElements. A full queue returns false
            // and raises no event.
            return true;
        }

        return false;
    }

    //starts next element in queue
    protected override void StartNext()
    {
        if (m_Queue.Count > 0)
        {
            //there are elements in queue
            QueueElement queueElement = m_Queue[m_Queue.Count - 1];
            QueueElementCustomDevice customDeviceElement2 = null;
            if (queueElement is QueueElementCustomDevice) customDeviceElement2 = queueElement as QueueElementCustomDevice;
            RemoveFromQueue(queueElement);
            QueueElementCustomDevice queueElementCustomDevice = Instantiate(activeElemTemplate);
            queueElementCustomDevice.gameObject.SetActive(true);
            queueElementCustomDevice.transform.SetParent(activeElemTemplate.transform.parent);
            queueElementCustomDevice.transform.localPosition = activeElemTemplate.transform.localPosition;
            queueElementCustomDevice.transform.localRotation = activeElemTemplate.transform.localRotation;
            queueElementCustomDevice.transform.localScale = activeElemTemplate.transform.localScale;

            // A custom element carries its required small items, resources and mattress flag over;
            // a plain element is initialised without them.
            if (customDeviceElement2 == null)
                queueElementCustomDevice.InitializeFromTo(queueElement.m_CraftData, m_Inventory, m_FromInventory, false);
            else
                queueElementCustomDevice.InitializeFromTo(queueElement.m_CraftData, m_Inventory, m_FromInventory, false,
                    customDeviceElement2.ReqSmallItem, customDeviceElement2.ResourcesReq, customDeviceElement2.MatuseUsed);

            queueElementCustomDevice.Cancel.AddListener(new Action<QueueElement>(On_CraftingCanceled));
            queueElementCustomDevice.StartCrafting();
            queueElementCustomDevice.Complete.AddListener(new Action(StartNext));
            m_ActiveElement = queueElementCustomDevice;
            // The queued object is destroyed only after its data has been copied into the new
            // active element.
            Destroy(queueElement.gameObject);
        }
        else
        {
            // Empty queue: nothing to start, so subclasses are notified instead.
            OnEndStartNext();
        }
    }

    protected virtual void OnEndStartNext()
    {

    }

    //when the crafting is cancelled, there is the option to remove the element from queue
    protected override void On_CraftingCanceled(QueueElement queueElement)
    {
        // Removes a cancelled waiting element from the queue. A cancelled active element is
        // replaced by the next one in line.
        if (m_Queue.Contains(queueElement))
        {
            RemoveFromQueue(queueElement);
        }
        if (queueElement == m_ActiveElement)
        {
            StartNext();
        }
    }

    protected override void InsertToQueue(UltimateSurvival.GUISystem.QueueElement newElement)
    {
        base.InsertToQueue(newElement);
        ChangeRectTransformSizeOfQueue();
    }

    protected override void RemoveFromQueue(UltimateSurvival.GUISystem.QueueElement removingElement)
    {
        base.RemoveFromQueue(removingElement);
        ChangeRectTransformSizeOfQueue();
    }

    protected void ChangeRectTransformSizeOfQueue()
    {
        // Grows the grid by one cell plus spacing for each queued element beyond
        // minElementsInGrid, up to m_MaxElements. Example: start 300, cell 100, spacing 10, min 6,
        // max 10. Eight queued gives 300 + 110 × 2 = 520, six or fewer stays at 300, and twelve is
        // clamped to 4 extra rows, giving 740.
        elementsGridLayoutGroupRectTransform.sizeDelta = new Vector2(elementsGridLayoutGroupRectTransform.sizeDelta.x,
            startingHeight + ((elementsGridLayoutGroup.cellSize.y + elementsGridLayoutGroup.spacing.y) * System.Math.Clamp(m_Queue.Count - minElementsInGrid,0, m_MaxElements - minElementsInGrid)));
    }
}
