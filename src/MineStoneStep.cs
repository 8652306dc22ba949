/*
 * A tutorial step asset that finishes once the helper has collected finishTaskItemCount rock
 * pickups. Init subscribes to the static ItemPickup.onItemSpawn event and places the tutorial
 * object on the stone referenced by ReferenceObjHelper. Each spawned RockPickup is added to the
 * helper, which also records its item Id and name. CollectRocksStep and PickupItemOptionalStep
 * read those values. DeInit unsubscribes and runs both on finish and on destroy.
 */
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "MineStoneStep", menuName = "NewTutorials/BasicBuilding/MineStoneStep", order = 9)]
public class MineStoneStep : TutorialBaseStep
{
    private GameObject stone;
    [SerializeField]
    private int finishTaskItemCount;

    private PickableItemHelper helper;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        helper = tutorialObject.GetComponent<PickableItemHelper>();
        // The event is static, so the handler stays attached until DeInit removes it.
        ItemPickup.onItemSpawn += OnItemSpawn;

        stone = tutorialObject.GetComponent<ReferenceObjHelper>().TargetObj;

        // Without a referenced stone, the tutorial object keeps its current position.
        if (stone)
            tutorialObject.transform.position = stone.transform.position;

        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        // Counts pickups held by the helper, not items in the inventory.
        if (helper.Count() >= finishTaskItemCount)
            return true;

        return false;
    }

    public override void OnStepFinished()
    {
        DeInit();
        base.OnStepFinished();
    }

    public void OnItemSpawn(ItemPickup pickup)
    {
        // Other pickup types are ignored; each rock overwrites the stored Id and RockName with its
        // own.
        if (pickup is RockPickup)
        {
            helper.Add(pickup);
            helper.Id = pickup.ItemToAdd.Id;
            helper.RockName = pickup.ItemToAdd.Name;
        }
    }

    private void OnDestroy()
    {
        DeInit();
    }

    public override void DeInit()
    {
        base.DeInit();
        ItemPickup.onItemSpawn -= OnItemSpawn;
    }


}
