/*
 * Tutorial step that waits for rocks to be broken free at a mining point. Init stores the tutorial
 * object's position and scans around it for RockStats and BaseRockDestroyer objects. UpdateStep
 * rescans whenever a base rock is destroyed and counts the rocks that carry a Rigidbody. It
 * finishes once grabbableRocks of them exist or nothing is left in range.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "MineRocksStep", menuName = "NewTutorials/HeavyRover/MineRocksStep", order = 9)]
public class MineRocksStep : TutorialBaseStep
{
    [SerializeField]
    int grabbableRocks;
    [SerializeField]
    float miningPointRange = 10f;

    List<GameObject> baseRocks,
                     rocks;

    bool isRocksMined;
    Vector3 position;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        isRocksMined = false;
        // Cached so that later rescans use the starting point even if the tutorial object moves.
        position = tutorialObject.transform.position;
        rocks = GetInRangeWithComponent(position, miningPointRange, typeof(RockStats));
        baseRocks = GetInRangeWithComponent(position, miningPointRange, typeof(BaseRockDestroyer));

        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    bool IsAnyBaseRockDestroyed()
    {
        foreach (GameObject rock in baseRocks)
            if (rock == null)
                return true;

        return false;
    }
    /// <summary>
    /// Same scan as in GrabRocksStep: collider hits are deduplicated by GameObject, then filtered
    /// to those that have the given component.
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

        if (IsAnyBaseRockDestroyed())
        {
            rocks = GetInRangeWithComponent(position, miningPointRange, typeof(RockStats));
            baseRocks = GetInRangeWithComponent(position, miningPointRange, typeof(BaseRockDestroyer));
        }
        var rocksCount = 0;
        // Rocks with a Rigidbody count as mined. Example: with grabbableRocks at 3 and four rocks
        // in range, three of them with a Rigidbody, isRocksMined is set.
        foreach (var rock in rocks)
        {
            if (rock.GetComponent<Rigidbody>())
                rocksCount++;
        }

        // Once set, isRocksMined is never reset in this class, so the step can finish even if
        // later counts drop.
        if (rocksCount >= grabbableRocks)
            isRocksMined = true;


        if (CheckFinishCondition())
            OnStepFinished();

    }

    public override bool CheckFinishCondition()
    {
        if (isRocksMined || (rocks.Count == 0 && baseRocks.Count == 0))
        {
            Debug.Log(isRocksMined.ToString() + " " + rocks.Count.ToString() + " " + baseRocks.Count.ToString());
            return true;
        }
        return false;
    }
}
