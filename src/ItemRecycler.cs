/*
 * Recycles objects that enter its trigger collider. Each entering collider is classified as a rock
 * (RockStats on the collider itself) or a pickup (ItemPickup in its parents, not a PickableRock),
 * stored once per attached Rigidbody in crushingItemsInTrigger, and then processed by
 * CrushingEnumerator every half second until the list is empty. Pickups are broken down through
 * their recipes to Resource-category leaves, and each leaf goes to AddResourcesFromRecycledItems.
 * Rocks go to RockAddMethodBody. Resource storage, effects, capacity and power are virtual hooks
 * that do nothing or return true here, so subclasses decide where resources go and when processing
 * may run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Recycling;
using Evlemex.OccupyMars.SemiTrailer;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils;
using UltimateSurvival;
using UnityEngine;
using Random = UnityEngine.Random;
using Evlemex.OccupyMars.Utils.Keys;

public class ItemRecycler : MonoBehaviour
{
    [SerializeField] private ItemDatabase itemDatabase;

    [SerializeField] protected GameObject dropParticle;
    [SerializeField] protected AudioSource m_AudioSource;

    [Range(0.1f, 0.3f)] [SerializeField] private float minPercentage;
    [Range(0.3f, 1)] [SerializeField] private float maxPercentage;

    /// <summary>
    /// Record of what was found when an object entered: the Rigidbody used as the list key, the
    /// entering Collider, and an ItemPickup and/or RockStats, either of which may be null.
    /// </summary>
    [Serializable]
    public class CrushingItem
    {
        private Rigidbody rigid;
        private Collider collider;
        private ItemPickup itemPickup;
        private RockStats rockStats;

        public Rigidbody Rigid
        {
            get { return rigid; }
            set { rigid = value; }
        }

        public Collider Collider
        {
            get { return collider; }
            set { collider = value; }
        }

        public ItemPickup ItemPickup
        {
            get { return itemPickup; }
            set { itemPickup = value; }
        }

        public RockStats RockStats
        {
            get { return rockStats; }
            set { rockStats = value; }
        }

        public CrushingItem(Rigidbody rigid, Collider collider, ItemPickup itemPickup, RockStats rockStats)
        {
            this.rigid = rigid;
            this.collider = collider;
            this.itemPickup = itemPickup;
            this.rockStats = rockStats;
        }

        public static bool CheckRigidInList(List<CrushingItem> crushingItemsList, Rigidbody checkingRigid)
        {
            return CheckRigidInListGetIndex(crushingItemsList, checkingRigid) >= 0;
        }

        /// <summary>
        /// Linear search that returns the first index whose entry is non-null and holds this
        /// Rigidbody, or -1. A null checkingRigid never matches, because entries with a null rigid
        /// are rejected first.
        /// </summary>
        public static int CheckRigidInListGetIndex(List<CrushingItem> crushingItemsList, Rigidbody checkingRigid)
        {
            for (int i = 0; i < crushingItemsList.Count; i++)
            {
                if (crushingItemsList[i] != null && crushingItemsList[i].rigid != null &&
                    crushingItemsList[i].rigid == checkingRigid)
                {
                    return i;
                }
            }


            return -1;
        }
    }

    /// <summary>
    /// Written by the trigger callbacks and read by CrushingEnumerator; it may hold null entries
    /// for exited objects until the coroutine's next pass removes them.
    /// </summary>
    List<CrushingItem> crushingItemsInTrigger = new List<CrushingItem>();

    private UnityEngine.Coroutine crushingCor;

    [SerializeField] private bool canRecycleRocks = true;

    [SerializeField] private bool canRecyclePickups;


    [SerializeField] private bool overloadedRocksAlwaysEnabled;
    [SerializeField] private bool alwaysReturnMaxResources;
    [SerializeField] private bool doNotRecycleCertainPickups;

    private UnityEngine.Coroutine notificationCoroutine;

    protected virtual void RecyclingEffects(Transform item)
    {
    }

    protected void RecycleItem(ItemPickup item)
    {
        if (doNotRecycleCertainPickups && item.IsNotRecycled)
        {
            return;
        }

        FindItemInDatabase(item.ItemToAdd.Name, item.ItemToAdd.CurrentInStack);
        RecyclingEffects(item.transform);
    }

    /// <summary>
    /// A craftable item sends each ingredient, times the stack size, into GetResourceFromItem,
    /// which applies the random roll at the leaves. A non-craftable Resource is added at its exact
    /// amount with no roll. Any other non-craftable item yields nothing.
    /// </summary>
    protected void FindItemInDatabase(string itemName, int amount)
    {
        itemDatabase.FindItemByName(itemName, out ItemData getedItem);
        if (getedItem.IsCraftable)
        {
            foreach (var item in getedItem.Recipe.RequiredItems)
            {
                if (getedItem.HasProperty("ItemPack"))
                {
                    // Integer division by the pack size, e.g. 2 per recipe, stack 3, pack 4 gives
                    // 2*3/4 = 1.
                    int itemPack = getedItem.GetPropertyByName("ItemPack").Int.Default;
                    GetResourceFromItem(item.Name, item.Amount * amount / itemPack);
                }
                else
                    GetResourceFromItem(item.Name, item.Amount * amount);
            }
        }
        else
        {
            if (getedItem.Category == "Resource")
                AddResourcesFromRecycledItems(itemName, amount, false);
        }
    }

    /// <summary>
    /// Recurses through nested recipes and multiplies amounts on the way down, e.g. 2 plates each
    /// needing 3 iron reach the leaf as 6. Resource leaves are added with multiplyByRandom true.
    /// </summary>
    protected void GetResourceFromItem(string itemName, int amount)
    {
        itemDatabase.FindItemByName(itemName, out ItemData getedItem);
        if (getedItem.IsCraftable)
        {
            foreach (var item in getedItem.Recipe.RequiredItems)
            {
                GetResourceFromItem(item.Name, item.Amount * amount);
            }
        }
        else
        {
            if (getedItem.Category == "Resource")
            {
                AddResourcesFromRecycledItems(itemName, amount, true);
            }
        }
    }

    /// <summary>
    /// Returns maxPercentage when alwaysReturnMaxResources is set; otherwise a float from
    /// Random.Range between the two inspector bounds.
    /// </summary>
    protected float getRandomPercentage()
    {
        if (alwaysReturnMaxResources)
            return maxPercentage;
        float min = minPercentage;
        float max = maxPercentage;
        return Random.Range(min, max);
    }

    protected virtual void AddResourcesFromRecycledItems(string name, int amount, bool multiplyByRandom)
    {
    }

    /// <summary>
    /// Moves the object to layer 8 and saves any MineableObject at once. After one fixed update it
    /// stops the local player's drag if this object is the one dragged, and one fixed update later
    /// destroys it, taking the whole root if the object is parented.
    /// </summary>
    protected IEnumerator rockEnumerator(GameObject other)
    {
        other.layer = 8; //changing pickup rock layer from dragableObject to default

        if (other.GetComponent<MineableObject>())
        {
            other.GetComponent<MineableObject>().Save();
        }


        yield return new WaitForFixedUpdate();


        DragableObject selectedDragObject = GameController.LocalPlayer.SelectedDragableObject.Get();
        if (selectedDragObject != null && selectedDragObject.gameObject == other)
        {
            GameController.LocalPlayer.DragObject.TryStop();
        }

        yield return new WaitForFixedUpdate();

        if (other.transform.parent != null)
            Destroy(other.transform.root.gameObject);
        else
            Destroy(other);
    }

    protected IEnumerator particleDestroyer(GameObject particle)
    {
        yield return new WaitForSeconds(4);
        Destroy(particle);
    }


    protected virtual void OnTriggerEnter(Collider other)
    {
        ItemPickup IP = null;
        RockStats RS = null;
        // Rocks are looked up only when canRecycleRocks is set, and pickups are looked up too in
        // that case. With only canRecyclePickups set, rocks are ignored; with neither set, nothing
        // is tracked.
        if (canRecycleRocks)
        {
            RS = GetRockStatsReference(other);
            IP = GetItemPickupReference(other);
        }
        else if (canRecyclePickups)
        {
            IP = GetItemPickupReference(other);
        }
        else
        {
            return;
        }

        if (RS == null && IP == null)
        {
            return;
        }

        if (RS != null)
        {
            if (!overloadedRocksAlwaysEnabled)
            {
                if (RS.TryGetComponent<PickableRock>(out PickableRock PR))
                {
                    PR.enabled = false;
                }
            }
            else
            {
                // Under overloadedRocksAlwaysEnabled, a full recycler leaves PickableRock enabled
                // and starts the overload notice, at most once per waitingForNotificationTime,
                // since notificationCoroutine stays set until that wait ends. The rock is still
                // queued below.
                if (CheckCapacityCondition())
                {
                    if (RS.TryGetComponent<PickableRock>(out PickableRock PR))
                    {
                        PR.enabled = false;
                    }
                }
                else
                {
                    if (notificationCoroutine == null)
                    {
                        notificationCoroutine = StartCoroutine(ShowFullTruckNotification());
                    }
                }
            }
        }
        else if (IP != null)
        {
            if (IP is PickableRock)
            {
                IP.enabled = false;
                IP = null;
            }
        }

        // Keyed by Rigidbody, so several colliders of one body register once with the first
        // collider's references. A collider with no attachedRigidbody never matches, so it is
        // added again on each entry and pruned on the next pass.
        if (CrushingItem.CheckRigidInList(crushingItemsInTrigger, other.attachedRigidbody))
            return;
        else
            crushingItemsInTrigger.Add(new CrushingItem(other.attachedRigidbody, other, IP, RS));

        // Each new entry restarts the coroutine, so the 0.5-second wait starts over.
        if (crushingCor != null)
            StopCoroutine(crushingCor);

        crushingCor = StartCoroutine(CrushingEnumerator());
    }

    /// <summary>
    /// Except for the EXPLOSION_EFFECT layer, exit re-enables PickableRock and nulls the entry in
    /// place rather than removing it.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.EXPLOSION_EFFECT)
        {
            return;
        }


        if (other.TryGetComponent<PickableRock>(out PickableRock pickableRockComponent))
        {
            pickableRockComponent.enabled = true;
        }

        int index = CrushingItem.CheckRigidInListGetIndex(crushingItemsInTrigger, other.attachedRigidbody);
        if (index >= 0)
            crushingItemsInTrigger[index] = null;
    }

    private float waitingForNotificationTime = 8f;

    protected virtual IEnumerator ShowFullTruckNotification()
    {
        NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.MarsTruckOverloadWarning), Values.NotificationValue.LOW_PRIORITY,
            false, InfoPanelManager.MType.Info, false);
        yield return new WaitForSeconds(waitingForNotificationTime);
        notificationCoroutine = null;
    }

    /// <summary>
    /// Processed entries are not removed here. They leave the list only once their Rigidbody is
    /// destroyed or they exit the trigger, so until then they are handled again on every pass.
    /// </summary>
    protected IEnumerator CrushingEnumerator()
    {
        while (crushingItemsInTrigger.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < crushingItemsInTrigger.Count; i++)
            {
                // Unity's == null also catches a destroyed Rigidbody, such as one removed by
                // rockEnumerator; the i-- keeps the following entry from being skipped.
                if (crushingItemsInTrigger[i] == null || crushingItemsInTrigger[i].Rigid == null)
                {
                    crushingItemsInTrigger.RemoveAt(i);
                    i--;
                    continue;
                }

                // Capacity and power are checked again for each entry, so a recycler that fills up
                // partway through a pass leaves the remaining entries waiting. An object held by
                // the crane waits too.
                if (!CheckCapacityCondition() || !CheckPowerCondition() ||
                    CrainManipulation.Instance.objToParnt ==
                    crushingItemsInTrigger[i].Collider.gameObject
                   )
                {
                    continue;
                }

                if (crushingItemsInTrigger[i].RockStats)
                {
                    if (crushingItemsInTrigger[i].ItemPickup)
                    {
                        // Stops whatever the local player is dragging, not only this object.
                        GameController.LocalPlayer.DragObject.TryStop();
                        RecycleItem(crushingItemsInTrigger[i].ItemPickup);
                    }
                    else
                    {
                        RockAddMethodBody(crushingItemsInTrigger[i].Collider.transform,
                            crushingItemsInTrigger[i].RockStats);
                    }
                }
                else if (crushingItemsInTrigger[i].ItemPickup)
                {
                    GameController.LocalPlayer.DragObject.TryStop();
                    RecycleItem(crushingItemsInTrigger[i].ItemPickup);
                }
                else
                {
                    crushingItemsInTrigger.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }

        crushingCor = null;
    }

    protected virtual void RockAddMethodBody(Transform other, RockStats RS)
    {
    }

    /// <summary>
    /// These return true here; subclasses override them to hold back CrushingEnumerator.
    /// </summary>
    protected virtual bool CheckCapacityCondition()
    {
        return true;
    }

    protected virtual bool CheckPowerCondition()
    {
        return true;
    }

    /// <summary>
    /// Searches the collider and its parents. It returns null for a PickableRock and, when
    /// doNotRecycleCertainPickups is set, for a pickup marked IsNotRecycled.
    /// </summary>
    protected ItemPickup GetItemPickupReference(Collider other)
    {
        var itemPickup = other.GetComponentInParent<ItemPickup>();
        if (itemPickup is PickableRock)
        {
            itemPickup = null;
        }

        if (doNotRecycleCertainPickups && itemPickup != null && itemPickup.IsNotRecycled)
        {
            itemPickup = null;
        }

        return itemPickup;
    }

    protected RockStats GetRockStatsReference(Collider other)
    {
        return other.GetComponent<RockStats>();
    }
}
