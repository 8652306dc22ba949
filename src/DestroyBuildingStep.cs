/*
 * A tutorial step asset that counts destroyed scrap objects through each object's DoOnDestroy
 * event and finishes after the second one. Init targets the first scrap in the helper's list,
 * subscribes to every scrap and starts the helper's ShowObjects coroutine. After the first
 * destruction, UpdateStep moves the tutorial object to the first scrap still alive, targets it and
 * replaces the tip text. The wasShown flag limits this to a single time.
 */
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenu(fileName = "DestroyBuildingStep", menuName = "NewTutorials/BasicBuilding/DestroyBuildingStep", order = 9)]
public class DestroyBuildingStep : TutorialBaseStep
{
    private DestroyScrapHelper helper;
    private bool wasShown = false;
    [SerializeField]
    private KeyTranslation MissionTextAfterDestroy;

    /// <summary>
    /// Number of DoOnDestroy events received so far, raised by DestroyScrapEvent.
    /// </summary>
    int n =0;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        helper = tutorialObject.GetComponent<DestroyScrapHelper>();

        // Assumes the list has at least one entry; only the first scrap is targeted at the start.
        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(helper.scrapToDestroyList[0].transform,TargetType.Mission);

        foreach (var item in helper.scrapToDestroyList)
        {
            item.GetComponent<ResourcesSourcue>().DoOnDestroy.AddListener(DestroyScrapEvent);
        }

        helper.StartCoroutine(helper.ShowObjects());
       
    }

    void DestroyScrapEvent()
    {
        n++;
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }

        if(n > 0 && !wasShown)
        {
            wasShown = true;
            foreach (var objToDestroy in helper.scrapToDestroyList)
            {
                // Destroyed entries compare equal to null in Unity, so the first surviving scrap
                // is chosen and the loop stops there.
                if (objToDestroy != null)
                {
                    tutorialObject.transform.position = objToDestroy.transform.position;
                    MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(tutorialObject.transform, TargetType.Mission);
                    break;
                }
            }
            MonoSingleton<TipsController>.Instance.CustomChangeText(Language.Get(MissionTextAfterDestroy));
       
        }
    }

    public override bool CheckFinishCondition()
    {
        // Needs two destructions. With n equal to 1, only the retargeting and text change above
        // happen.
        if(n > 1)
            return true;
        else
            return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
    }
}
