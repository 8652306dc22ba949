/*
 * Spawns world objects for dropped inventory items and for items placed directly in the world, and
 * sets each one up as a pickup. Every path instantiates the item's world prefab and queues it
 * hidden while the touchscreen is open. It then gives the pickup its item or amount, runs the
 * pickup's after-drop callback and throws the object forward with random spin. Player drops first
 * cast four horizontal rays from the player's reference point. On a hit, the spawn point moves to
 * a random spot in a box around the player, shifted away from the hit direction.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UltimateSurvivalMod;

[Serializable]
public class ItemDropHandler
{
    /// <summary>
    /// Multiplies a random rotation's Euler angles, each between 0 and 360, to form the dropped
    /// body's angular velocity.
    /// </summary>
    [SerializeField]
    private float dropAngularFactor = 150;
    /// <summary>
    /// The velocity change is applied along the world camera's forward axis with
    /// ForceMode.VelocityChange, so it does not depend on mass.
    /// </summary>
    [SerializeField]
    private float dropSpeed = 8;
    /// <summary>
    /// Camera-local offset for the stack-split drop. TransformVector applies the camera's rotation
    /// and scale, so the default lands 1.6 units in front.
    /// </summary>
    [SerializeField]
    private Vector3 dropOffset = new Vector3(0.0f, 0.0f, 1.6f);

    /// <summary>
    /// Maximum length of each of the four obstacle rays.
    /// </summary>
    [SerializeField]
    private float distanceToRaycast = 1.5f;
    /// <summary>
    /// These two values scale the controller radius into the X and Z widths of the fallback box.
    /// With radius 0.5 the box is 2 wide by 1.5 deep.
    /// </summary>
    [SerializeField]
    private float radiusModifierX = 4;
    [SerializeField]
    private float radiusModifierZ = 3;

    /// <summary>
    /// Layers that count as obstacles; trigger colliders are ignored by the raycast regardless.
    /// </summary>
    [SerializeField]
    private LayerMask collisionsMask;

    /// <summary>
    /// The center is a local offset from the reference point that gives the default drop target.
    /// The extents bound the random jitter added to that target.
    /// </summary>
    [Header("Drop Collision Detection")]
    [SerializeField]
    private Bounds forwardBounds;

    public Bounds ForwardBounds { get => forwardBounds; }
    /// <summary>
    /// Raised only by the single-item path, after the slot is cleared and the object snapped. Stack
    /// splits and world placement do not raise it.
    /// </summary>
    public event Action<GameObject> OnItemDropped;

    /// <summary>
    /// Casts forward, back, right, then left and stops at the first hit. Earlier directions win, so
    /// an obstacle ahead takes priority over one behind.
    /// </summary>
    protected bool IsDropItemCollides(out Vector3 fixedTargetPosition)
    {
        // Stays zero when nothing is hit; callers read it only when true is returned.
        fixedTargetPosition = Vector3.zero;
        var objTransform = FPManager.Instance.gameObject.GetComponent<ChangeParentAfterStart>().where.transform.position;

        // Box size comes from the character controller: radius times the X and Z modifiers, and
        // height minus 0.3. For example, radius 0.5 and height 2 with the defaults give (2, 1.7,
        // 1.5).
        Vector3 radius = new Vector3(GameControllerSecond.CCDriven.m_Controller.radius * radiusModifierX, GameControllerSecond.CCDriven.m_Controller.height - 0.3f, GameControllerSecond.CCDriven.m_Controller.radius * radiusModifierZ);
        if (MakeDetection(objTransform, FPManager.Instance.transform.forward, radius, out RaycastHit hit, out fixedTargetPosition))
        { return true; }
        else if (MakeDetection(objTransform, -FPManager.Instance.transform.forward, radius, out hit, out fixedTargetPosition))
        { return true; }
        else if (MakeDetection(objTransform, FPManager.Instance.transform.right, radius, out hit, out fixedTargetPosition))
        { return true; }
        else if (MakeDetection(objTransform, -FPManager.Instance.transform.right, radius, out hit, out fixedTargetPosition))
        { return true; }

        return false;
    }

    /// <summary>
    /// Returns true and a replacement position only when the ray meets a collider on collisionsMask
    /// within distanceToRaycast.
    /// </summary>
    bool MakeDetection(Vector3 fromPosition, Vector3 direction, Vector3 size, out RaycastHit hit, out Vector3 positionToSpawn)
    {
        positionToSpawn = Vector3.zero;
        if (Physics.Raycast(fromPosition, direction, out hit, distanceToRaycast, collisionsMask, QueryTriggerInteraction.Ignore))
        {
            Vector3 position = CreatePositionInOppositeDirection(size, direction);
            positionToSpawn = position;
            Debug.Log($"Found obstacle between Player and target position in direction {direction}");
            return true;
        }

        return false;
    }


    /// <summary>
    /// Centers a box half the direction vector away from the hit side and 0.3 below the player's
    /// pivot, then picks a uniform random point inside it. For example, a hit along +Z shifts the
    /// center 0.5 toward -Z. Min and Max keep each range ordered even if a size component is
    /// negative.
    /// </summary>
    Vector3 CreatePositionInOppositeDirection(Vector3 size, Vector3 direction)
    {
        Vector3 playerPos = FPManager.Instance.transform.position;
        Vector3 boxCenter = new Vector3(playerPos.x - direction.x / 2, playerPos.y - 0.3f, playerPos.z - direction.z / 2);

        Bounds bounds = new Bounds(boxCenter, size);

        var xPos = UnityEngine.Random.Range(Mathf.Min(bounds.min.x, bounds.max.x), Mathf.Max(bounds.min.x, bounds.max.x));
        var yPos = UnityEngine.Random.Range(Mathf.Min(bounds.min.y, bounds.max.y), Mathf.Max(bounds.min.y, bounds.max.y));
        var zPos = UnityEngine.Random.Range(Mathf.Min(bounds.min.z, bounds.max.z), Mathf.Max(bounds.min.z, bounds.max.z));

        return new Vector3(xPos, yPos, zPos);
    }

    /// <summary>
    /// Returns an offset, not a position: a uniform point within plus or minus the extents around
    /// the origin. The bounds' center is ignored.
    /// </summary>
    Vector3 FindRandomPointToSpawn(Bounds bounds)
    {
        var ext = bounds.extents;
        var x = UnityEngine.Random.Range(-ext.x, ext.x);
        var y = UnityEngine.Random.Range(-ext.y, ext.y);
        var z = UnityEngine.Random.Range(-ext.z, ext.z);

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Drops the whole item only when it has a world prefab and is not buildable; otherwise it
    /// returns null and changes nothing. The pickup receives the same SavableItem, and the slot is
    /// then emptied.
    /// </summary>
    protected GameObject Try_DropItemGameObjSub(SavableItem item, Vector3 targetPosition, Slot parentSlot, float velocityMod, ref List<GameObject> itemsToSpawn)
    {
        if (item && item.ItemData.WorldObject && !item.ItemData.IsBuildable)
        {
            // A nearby obstacle replaces the target outright; without one, the target gets
            // forwardBounds jitter.
            if (IsDropItemCollides(out Vector3 fixedTargetPosition))
            {
                targetPosition = fixedTargetPosition;
                velocityMod = 0.0f;
            }
            else
            {
                targetPosition = targetPosition + FindRandomPointToSpawn(forwardBounds) ;
            }

            GameObject droppedItem = GameObject.Instantiate<GameObject>(item.ItemData.WorldObject, targetPosition, UnityEngine.Random.rotation);
            // Queuing happens before the pickup is configured, so a hidden object still receives
            // its item and force.
            AddToItemToSpawnList(droppedItem, ref itemsToSpawn);
            ItemPickup pickup = GetItemPickup(droppedItem);
            InvokeDoAfterDropMethods(pickup, item);
            AddForceToDropped(droppedItem, pickup);

            // The slot is cleared only after the pickup already refers to the item.
            if (parentSlot)
            {
                parentSlot.ItemHolder.SetItem(null);
            }

            DragableObject dragableObject = droppedItem.GetComponent<DragableObject>();
            if (dragableObject != null)
            {
                dragableObject.SnapToTheGroundFromPlayerDrop();
            }

            OnItemDropped?.Invoke(droppedItem);

            return droppedItem;
        }

        return null;
    }

    /// <summary>
    /// Drops at a position supplied by the caller; the obstacle override or jitter still applies.
    /// </summary>
    public GameObject Try_DropItemGameObj(SavableItem item, Vector3 targetPosition, Slot parentSlot, float velocityMod, ref List<GameObject> itemsToSpawn)
    {
        return Try_DropItemGameObjSub(item, targetPosition, parentSlot, velocityMod, ref itemsToSpawn);
    }

    public GameObject Try_DropItemGameObj(SavableItem item, Slot parentSlot, float velocityMod, ref List<GameObject> itemsToSpawn)
    {
        // The default target is the reference point plus forwardBounds.center, transformed by that
        // reference's rotation and scale. For example, a center of (0,0,1) with no rotation lands
        // one unit along +Z.
        var targetTransform = FPManager.Instance.gameObject.GetComponent<ChangeParentAfterStart>().where.transform;
        return Try_DropItemGameObjSub(item, targetTransform.position + targetTransform.TransformVector(ForwardBounds.center), parentSlot, velocityMod, ref itemsToSpawn);
    }

    /// <summary>
    /// Reports success only when an object was spawned.
    /// </summary>
    public bool Try_DropItem(SavableItem item, Slot parentSlot, float velocityMod, ref List<GameObject> itemsToSpawn)
    {
        if (Try_DropItemGameObj(item, parentSlot, velocityMod, ref itemsToSpawn) == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Splits a stack: spawns one object carrying up to numberOfItems, reduces the source stack,
    /// and empties the slot once the stack reaches zero. Unlike the single-item path it uses the
    /// camera offset without jitter and raises no OnItemDropped.
    /// </summary>
    public bool Try_DropItemNumberOfItems(SavableItem item, int numberOfItems, Slot parentSlot, ref List<GameObject> itemsToSpawn)
    {
        if (item && item.ItemData.WorldObject && !item.ItemData.IsBuildable)
        {
            var cameraPos = GameController.WorldCamera.transform.position + GameController.WorldCamera.transform.TransformVector(dropOffset);
            if (IsDropItemCollides(out Vector3 fixedTargetPosition))
            {
                cameraPos = fixedTargetPosition;
            }

            //Instantiate and setup what the player is trying to drop:
            GameObject droppedItem = GameObject.Instantiate<GameObject>(item.ItemData.WorldObject, cameraPos, UnityEngine.Random.rotation);
            AddToItemToSpawnList(droppedItem, ref itemsToSpawn);

            //Remove from slot and set the amount of pick up
            SavableItem droppedItemSavable;
            // For example, dropping 4 from a stack of 10 leaves 6 in the source and puts 4 in the
            // pickup. Asking for 15 from 10 moves all 10 and leaves 0.
            if (numberOfItems <= item.CurrentInStack)
            {
                item.CurrentInStack -= numberOfItems;
                droppedItemSavable = new SavableItem(item.ItemData, numberOfItems, item.CurrentPropertyValues);
            }
            else
            {
                droppedItemSavable = new SavableItem(item.ItemData, item.CurrentInStack, item.CurrentPropertyValues);
                item.CurrentInStack = 0;
            }

            ItemPickup pickup = GetItemPickup(droppedItem);
            InvokeDoAfterDropMethods(pickup, droppedItemSavable);
            AddForceToDropped(droppedItem, pickup);

            // A partial split leaves the slot holding the reduced stack.
            if (parentSlot && item.CurrentInStack == 0)
            {
                parentSlot.ItemHolder.SetItem(null);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places an existing item one unit above the given point, and the pickup keeps that item with
    /// its properties.
    /// </summary>
    public void DropOriginalSavableItemInWorld(Vector3 where, SavableItem item, ref List<GameObject> itemsToSpawn)
    {
        if (item.ItemData.WorldObject)
        {
            var droppedItem = GameObject.Instantiate<GameObject>(item.ItemData.WorldObject, where + Vector3.up, UnityEngine.Random.rotation);
            var itemPickup = GetItemPickup(droppedItem);
            if (itemPickup)
            {
                itemPickup.ItemToAdd = item;
                // Durability pickups receive current durability over default as a fraction; for
                // example, 30 of 120 gives 0.25.
                if (itemPickup is ItemPickUpDurability)
                {
                    ItemProperty.Float durability = item.GetPropertyValue("Durability").Float;
                    var procent = durability.Current / durability.Default;
                    (itemPickup as ItemPickUpDurability).startDurabilityProcentage = procent;
                }
            }

            // Writes the item's own stack count back into it and the pickup default, runs the
            // after-drop callback, then throws the object.
            UpdateNewItemPickup(droppedItem, item.CurrentInStack, ref itemsToSpawn);
        }
    }

    /// <summary>
    /// Spawns a fresh object from item data with the given amount; returns null when the data has
    /// no world prefab.
    /// </summary>
    public GameObject dropItemInWorld(Vector3 where, ItemData item, int amount, ref List<GameObject> itemsToSpawn)
    {
        if (item.WorldObject)
        {
            var droppedItem = GameObject.Instantiate<GameObject>(item.WorldObject, where + Vector3.up, UnityEngine.Random.rotation);
            UpdateNewItemPickup(droppedItem, amount, ref itemsToSpawn);
            return droppedItem;
        }

        return null;
    }

    /// <summary>
    /// Shared final steps of the world-placement paths: queue, set the amount and run the callback,
    /// then apply force.
    /// </summary>
    public void UpdateNewItemPickup(GameObject droppedItem, int amount, ref List<GameObject> itemsToSpawn)
    {
        AddToItemToSpawnList(droppedItem, ref itemsToSpawn);

        var pickup = GetItemPickup(droppedItem);
        InvokeDoAfterDropMethods(pickup, amount);

        AddForceToDropped(droppedItem, pickup);
    }

    /// <summary>
    /// While the touchscreen is open, the object is deactivated and appended to the caller's list.
    /// Otherwise the list is untouched, and nothing here reactivates listed objects.
    /// </summary>
    protected void AddToItemToSpawnList(GameObject droppedItem, ref List<GameObject> itemsToSpawn)
    {
        if (PlayerTouchscreen.Instance.opened)
        {
            droppedItem.SetActive(false);

            itemsToSpawn.Add(droppedItem);
        }
    }

    /// <summary>
    /// Checks the root first, then children, and returns null when neither has a pickup; every
    /// caller checks for that.
    /// </summary>
    protected ItemPickup GetItemPickup(GameObject droppedItem)
    {
        ItemPickup pickup = droppedItem.GetComponent<ItemPickup>();
        if (!pickup)
        {
            pickup = droppedItem.GetComponentInChildren<ItemPickup>();
        }
        return pickup;
    }

    /// <summary>
    /// Writes the amount into both the pickup default and the stack of the pickup's existing item,
    /// so the pickup must already hold an item.
    /// </summary>
    protected void InvokeDoAfterDropMethods(ItemPickup pickup, int amount)
    {
        if (pickup)
        {
            pickup.m_DefaultAmount = amount;
            pickup.ItemToAdd.CurrentInStack = amount;
            if (pickup.DoAfterDrop != null)
            {
                pickup.DoAfterDrop();
            }
        }
    }

	/// <summary>
	/// Swaps in the split-off item before the callback runs, so the callback sees the dropped
	/// amount.
	/// </summary>
	protected void InvokeDoAfterDropMethods(ItemPickup pickup, SavableItem droppedItemSavable)
	{
		if (pickup)
		{
			pickup.ItemToAdd = droppedItemSavable;
			if (pickup.DoAfterDrop != null)
			{
				pickup.DoAfterDrop();
			}
		}
	}

    /// <summary>
    /// Only objects with a root Rigidbody are thrown. The force follows the camera's forward axis,
    /// not the drop position.
    /// </summary>
    protected void AddForceToDropped(GameObject droppedItem, ItemPickup pickup)
    {
        var rigidBody = droppedItem.GetComponent<Rigidbody>();
        if (rigidBody)
        {
            rigidBody.angularVelocity = UnityEngine.Random.rotation.eulerAngles * dropAngularFactor;
            rigidBody.AddForce(GameController.WorldCamera.transform.forward * dropSpeed, ForceMode.VelocityChange);

            // With no pickup, collision with the player is always ignored; with a pickup, only
            // when its flag is set. A root collider is used first, and the first child collider
            // only when the root has none.
            if (!pickup || pickup.disableCollisionWithPlayerWhenDropped)
            {
                Collider itemCollider = droppedItem.GetComponent<Collider>();
                if (itemCollider)
                {
                    Physics.IgnoreCollision(GameController.LocalPlayer.GetComponent<Collider>(), itemCollider);
                    return;
                }
                else
                {
                    itemCollider = droppedItem.GetComponentInChildren<Collider>();
                    if (itemCollider)
                    {
                        Physics.IgnoreCollision(GameController.LocalPlayer.GetComponent<Collider>(), itemCollider);
                    }
                }
            }
        }
    }
}
