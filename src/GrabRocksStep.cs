/*
 * Tutorial step for loading rocks into the rover's bucket around a mining point. Init finds the
 * bucket on the object connected to the rover trailer and records the RockStats and
 * BaseRockDestroyer objects within miningPointRange of the tutorial object. Each UpdateStep
 * rescans when a tracked object has been destroyed and reads the bucket count from
 * TutorialRocksMission. The step finishes when enough rocks are held, when no rocks remain in
 * range, or when the bucket is full.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "GrabRocksStep", menuName = "NewTutorials/HeavyRover/GrabRocksStep", order = 9)]
public class GrabRocksStep : TutorialBaseStep
{
    [SerializeField]
    int rocksToGrab;
    [SerializeField]
    float miningPointRange = 10f;
    [SerializeField]
    string tipName;

    RoverBucket roverBucket;
    List<GameObject> baseRocks,
                     rocks;


    int oldBucketRB,
        rocksGrabbed;


    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        roverBucket = MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.GetComponent<Trailer>().ConnectedObject.GetComponentInChildren<RoverBucket>();
        rocks = GetInRangeWithComponent(tutorialObject.transform.position, miningPointRange, typeof(RockStats));
        baseRocks = GetInRangeWithComponent(tutorialObject.transform.position, miningPointRange, typeof(BaseRockDestroyer));
        rocksGrabbed = 0;
        oldBucketRB = roverBucket.ActualRB;


        if (tipName != "")
            MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.ShowTip(tipName);
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();

        MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(roverBucket.transform, TargetType.Mission);
    }

    /// <summary>
    /// A destroyed Unity object compares equal to null, so this detects rocks removed since the
    /// last scan.
    /// </summary>
    bool IsAnyRockDestroyed(List<GameObject> rocks)
    {
        foreach (GameObject rock in rocks)
            if (rock == null)
                return true;

        return false;
    }

    bool IsAnyRockGrabbed(bool isDestroyed)
    {
        if (isDestroyed && oldBucketRB < roverBucket.ActualRB)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// OverlapSphere returns one entry per collider, so an object with two colliders appears twice
    /// and Distinct drops the repeat. The backward loop then removes objects that lack the
    /// component without skipping any index. Example: colliders of A, A and B, where only A has the
    /// component, give [A].
    /// </summary>
    List<GameObject> GetInRangeWithComponent(Vector3 from, float radius, System.Type component)
    {
        Collider[] rocks = Physics.OverlapSphere(from, radius);
        List<GameObject> resultRocks = new List<GameObject>();
        foreach (var rock in rocks)
            if (rock != null)
                resultRocks.Add(rock.gameObject);

        resultRocks = resultRocks.Distinct().ToList();

        for (var i = resultRocks.Count - 1; i >= 0; i--)
            if (resultRocks[i].GetComponent(component) == null)
                resultRocks.RemoveAt(i);

        return resultRocks;
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        bool isNotDestroyedRockGrabbed = false;

        // A destroyed rock refreshes only rocks, while a destroyed base rock refreshes both lists.
        if (IsAnyRockDestroyed(rocks))
        {
            rocks = GetInRangeWithComponent(tutorialObject.transform.position, miningPointRange, typeof(RockStats));
            isNotDestroyedRockGrabbed = true;
        }
        else if (IsAnyRockDestroyed(baseRocks))
        {
            rocks = GetInRangeWithComponent(tutorialObject.transform.position, miningPointRange, typeof(RockStats));
            baseRocks = GetInRangeWithComponent(tutorialObject.transform.position, miningPointRange, typeof(BaseRockDestroyer));
            isNotDestroyedRockGrabbed = true;
        }


        if (IsAnyRockGrabbed(isNotDestroyedRockGrabbed))
        {
            oldBucketRB = roverBucket.ActualRB;
        }

        rocksGrabbed = TutorialRocksMission.GetElementsInBucket();

        if (CheckFinishCondition())
            OnStepFinished();
    }

    public override bool CheckFinishCondition()
    {
        // The step has three exits: rocksGrabbed reaches rocksToGrab (for example 3 when
        // rocksToGrab is 3), both scans are empty, or ActualRB is at or above MaxRB.
        if (rocksGrabbed >= rocksToGrab ||
            (rocks.Count == 0 && baseRocks.Count == 0) ||
            roverBucket.ActualRB >= roverBucket.MaxRB)
            return true;

        return false;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
        TargetManager.RemoveTransformTarget(roverBucket.transform);
    }
}
