/*
 * Health and lifecycle for a placed interior prop. It attaches to a building piece, registers with
 * that piece's PieceParameters and saves its placement through BuildingData. On death it gives its
 * item back or drops it. Damage is refused while any of its containers uses more slots than the
 * player has free. It can also schedule a check, hosted on GameControllerSecond, that damages it
 * when nothing outside its own piece overlaps its bounds.
 */
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.SaveManaging;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Collections;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Building
{
    public class PropVitals : PieceVitals, IObjectInterior
    {
        [SerializeField] string itemDatabaseName;

        [SerializeField] bool addToPieceVitals = true;
        [SerializeField] float alertStepTime = 5;

        InteriorsToChange interiorsToChange;

        [Serializable]
        public class Monitor2Event : UnityEvent<Monitor2> { }
        [SerializeField] protected Monitor2Event OnTabletShowEvent;
        [SerializeField] protected UnityEvent OnTabletHideEvent;

        float lastAlertTime;

        public override void Start()
        {
            base.Start();
            // A prop with no parent has no piece to join.
            if (transform.parent == null)
                return;
            if (transform.parent.TryGetComponent<PieceParameters>(out PieceParameters interiors))
                if (addToPieceVitals)
                    interiors.AddInteriorObject(this);
        }

        public void OnPlaced()
        {
            for (int i = 0; i < containersDataToSave.Count; i++)
            {
                containersDataToSave[i].SetId();
                containersDataToSave[i].SubscribeSaveActions();
            }
            PieceParameters pieceParameters = null;
            int mask = 147712;
            // Looks for the owning piece 20 units up, then 20 down, and finally falls back to the
            // current room's piece. Only the first hit in the buffer is examined; if it has no
            // PieceParameters parent, the next ray is tried instead of later hits.
            int hitCount = Physics.RaycastNonAlloc(transform.position, Vector3.up, GameControllerSecond.MemoryBuffer.RaycastHit, 20f, mask, QueryTriggerInteraction.Ignore);
            for (int i = 0; i < hitCount; i++)
            {
                pieceParameters = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<PieceParameters>();
                break;
            }
            if (!pieceParameters)
            {
                hitCount = Physics.RaycastNonAlloc(transform.position, Vector3.down, GameControllerSecond.MemoryBuffer.RaycastHit, 20f, mask, QueryTriggerInteraction.Ignore);
                for (int i = 0; i < hitCount; i++)
                {
                    pieceParameters = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<PieceParameters>();
                    break;
                }
            }
            if (!pieceParameters)
                pieceParameters = MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.GetActualRoomPiece();
            // Reparenting must come first, since the BuildingPiece lookup reads transform.parent.
            transform.parent = pieceParameters.transform;
            if (transform.parent.TryGetComponent<BuildingPiece>(out BuildingPiece buildingPiece))
                BuildingData.CreateDataInside(BuildingPiece.ID, transform, buildingPiece, BuildingPiece.buildingColor);
            if (addToPieceVitals)
                pieceParameters.AddInteriorObject(this);
        }

        public override void refreshSave()
        {
            if (transform.parent.TryGetComponent<BuildingPiece>(out BuildingPiece buildingPiece))
                BuildingData.CreateDataInside(BuildingPiece.ID, transform, buildingPiece, BuildingPiece.buildingColor);
        }

        /// <summary>
        /// Refuses damage when a container's used-slot count exceeds the free hotbar plus main
        /// inventory slots: 12 used against 3 + 8 free blocks it, since 12 &gt; 11. The NoMoreSlots
        /// message shows at most once per alertStepTime seconds; lastAlertTime starts at 0, so with
        /// the default 5 the first message needs Time.time past 5.
        /// </summary>
        public override bool Try_ChangeHealth(HealthEventData healthEventData, EntityEventHandler.DamageType damageType, bool canKill)
        {
            foreach (ContainerData item in ContainersDataToSave)
            {
                if (item._cointainer.FindUsedSlots().Item2 > MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.FindEmptySlotsAmount() + MonoSingleton<InventoryController>.Instance.mainInventory.FindEmptySlotsAmount())
                {
                    if (lastAlertTime + alertStepTime < Time.time)
                    {
                        lastAlertTime = Time.time;
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(global::Language.Get(KeyTranslation.NoMoreSlots), Values.NotificationValue.LOW_PRIORITY, true);
                    }
                    return false;
                }
            }
            return base.Try_ChangeHealth(healthEventData, damageType, canKill);
        }

        /// <summary>
        /// Removes the prop from its piece's interior list, matching the registration done in Start
        /// and OnPlaced.
        /// </summary>
        public override void basicDeathMethod()
        {
            base.basicDeathMethod();
            if (transform.parent.TryGetComponent<PieceParameters>(out PieceParameters pieceParameters))
                if (addToPieceVitals)
                    pieceParameters.RemoveInteriorObject(this);
        }
        /// <summary>
        /// Returns one item: main inventory first, then the hotbar for the rest, and whatever
        /// neither took is dropped at the prop's position. If main takes 0 and hotbar takes 1,
        /// nothing drops; if both take 0, one is dropped and the message reports 0.
        /// </summary>
        public override void doOnIntentionalDeath()
        {
            ItemData item;
            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(itemDatabaseName, out item);
            int howManyIAddedString = 0;
            int alreadyWasThereString = 0;
            MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(item, 1, out howManyIAddedString);
            if (howManyIAddedString < 1)
            {
                GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(item, 1 - howManyIAddedString, out alreadyWasThereString);
                if (howManyIAddedString + alreadyWasThereString < 1)
                    MonoSingleton<InventoryController>.Instance.dropItemInWorld(transform.position, item, 1 - (howManyIAddedString + alreadyWasThereString));
            }
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(item, howManyIAddedString + alreadyWasThereString), Values.NotificationValue.LOW_PRIORITY);
        }
        /// <summary>
        /// A natural death drops the item in the world instead of giving it to the player.
        /// </summary>
        public override void doOnNaturalDeath()
        {
            ItemData item;
            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(itemDatabaseName, out item);
            MonoSingleton<InventoryController>.Instance.dropItemInWorld(transform.position, item, 1);
        }
        void SearchObjects()
        {
            // The box is the piece's bounds grown by 0.11 on each axis and rotated with the piece.
            // Colliders belonging to the piece itself are ignored, and every other one with a
            // PropVitals parent has its destroy check started.
            int numberOfObjects = Physics.OverlapBoxNonAlloc(buildingPiece.GetBounds().center, buildingPiece.GetBounds().extents + new Vector3(.11f, .11f, .11f), GameControllerSecond.MemoryBuffer.OverlapCast, buildingPiece.transform.rotation, 16384, QueryTriggerInteraction.Ignore);
            for (int j = 0; j < numberOfObjects; j++)
                if (!buildingPiece.HasCollider(GameControllerSecond.MemoryBuffer.OverlapCast[j]))
                {
                    PropVitals vitals = GameControllerSecond.MemoryBuffer.OverlapCast[j].GetComponentInParent<PropVitals>();
                    if (vitals)
                        vitals.StartCorotineCheckToDestroy();
                }
        }
        Coroutine searchinForDestroyCor;
        public void StartCorotineCheckToDestroy()
        {
            // Stops a pending check so each prop has at most one; hosting the coroutine on
            // GameControllerSecond keeps it running if this object is deactivated.
            if (searchinForDestroyCor != null)
                GameControllerSecond.Instance.StopCoroutine(searchinForDestroyCor);
            searchinForDestroyCor = GameControllerSecond.Instance.StartCoroutine(CheckToDestroy());
        }
        IEnumerator CheckToDestroy()
        {
            yield return null;
            int numberOfObjects = Physics.OverlapBoxNonAlloc(buildingPiece.GetBounds().center, buildingPiece.GetBounds().extents + new Vector3(.11f, .11f, .11f), GameControllerSecond.MemoryBuffer.OverlapCast, buildingPiece.transform.rotation, 1073872896, QueryTriggerInteraction.Ignore);
            bool destroy = false;
            for (int j = 0; j < numberOfObjects; j++)
                if (!buildingPiece.HasCollider(GameControllerSecond.MemoryBuffer.OverlapCast[j]))
                {
                    destroy = true;
                    break;
                }
            // When no collider outside the piece overlaps the grown bounds, the prop takes 2000
            // intentional damage.
            if (!destroy)
                Entity.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-2000), EntityEventHandler.DamageType.Intentional);
        }
        public void ChangeObjectState(bool activeState)
        {
            // Unity's null check skips an object that is already destroyed.
            if (!gameObject)
                return;
            gameObject.SetActive(activeState);
        }
        public void AssignInteriorsToChange(InteriorsToChange interiorsToChange)
        {
            this.interiorsToChange = interiorsToChange;
        }
        protected override void OnDestroy()
        {
            // Removes this prop from the InteriorsToChange it was assigned to, if any.
            if (interiorsToChange)
                interiorsToChange.InteriorsTaken.Remove(this);
        }

        public void ManageOnTabletShow(Monitor2 monitor2)
        {
            if (OnTabletShowEvent != null)
                OnTabletShowEvent.Invoke(monitor2);
        }

        public void ManageOnTabletHide()
        {
            if (OnTabletHideEvent != null)
                OnTabletHideEvent.Invoke();
        }
    }
}
