/*
 * A tutorial step asset that finishes once the player holds at least finishTaskItemCount of the
 * helper's item, counted across the main inventory and the hotbar together. While no rock is
 * marked, each update pops a pickup from the helper and adds it as a mission target. Finishing
 * removes that target.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenu(fileName = "CollectResourcesStep", menuName = "NewTutorials/BasicBuilding/CollectResourcesStep", order = 9)]
public class CollectRocksStep : TutorialBaseStep
{
    private GameObject rock;
    private PickableItemHelper helper;
    [SerializeField]
    private int finishTaskItemCount;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        helper = tutorialObject.GetComponent<PickableItemHelper>();
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        // One rock is marked at a time. Once the marked rock is destroyed it compares equal to
        // null, so the next pickup from the helper is taken.
        if (rock == null)
            if (helper.Count() != 0)
            {
                ItemPickup item = helper.Pop();
                if (item)
                {
                    rock = item.gameObject;
                    MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(rock.transform, TargetType.Mission);
                }
            }
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        // Sums both containers. For example, 2 in the main inventory plus 1 in the hotbar meets a
        // finishTaskItemCount of 3.
        if ((MonoSingleton<InventoryController>.Instance.mainInventory.GetItemCount(helper.Id) + MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemCount(helper.Id)) >= finishTaskItemCount)
            return true;

        return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
        if (rock != null)
            TargetManager.RemoveTransformTarget(rock.transform);
    }


}
