/*
 * Picks and spawns one outpost prefab per location and keeps that choice across loads. A coroutine
 * waits a few frames, then waits behind the static MapMagicOutpost.IsGenerating flag so only one
 * randomizer proceeds at a time, and claims that flag itself. The choice is saved as a prefab
 * index under a key built from the rounded position. On later loads the saved index is reused,
 * while a fresh location rolls a random index or, in co-op, takes the index the outpost manager
 * already holds for that spot.
 */
using Evlemex.OccupyMars.MarsCoop;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;

public class MMOutPostRandomizer : MonoBehaviour
{
    public List<MapMagicOutpost> mapMagicOutposts;

    private void Start()
    {
        StartCoroutine(SetupBuildings());
    }

    IEnumerator SetupBuildings()
    {
        yield return null;
        yield return null;
        yield return null;

        while (MapMagicOutpost.IsGenerating)
        {
            yield return null;
        }
        Vector3 pos = transform.position;
        // Rounding to whole units gives a stable key, e.g. (10.4, 3.6, -7.2) becomes (10, 4, -7).
        Vector3 posToFindID = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));

        CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
        // Save reads and writes run under the invariant culture, and the caller's culture is put
        // back at the end.
        DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);

        MapMagicOutpost.IsGenerating = true;
        if (!ES2.Exists("EnviroData?tag=mapMagicOutpost" + StandardCords.GetSaveString(posToFindID)))
        {
            int randomOutpost = Random.Range(0, mapMagicOutposts.Count);
            if (!MarsCoopManager.CoopActive)
            {
                InstantiateOutpost(randomOutpost, true);
            }
            else
            {
                int id = MarsCoopManager.Instance.OutpostManager.GetIdForSpawnedOutpost(StandardCords.GetAbsolutePosition(transform.position));
                // A result of -1 means the manager has no outpost here yet, so registration is
                // requested with the local random pick instead of spawning now.
                if(id == -1)
                {
                    MarsCoopManager.Instance.OutpostManager.RequestOutpostRegistration(this, randomOutpost);
                }
                else
                {
                    InstantiateOutpost(id, true);
                }
            }
            
        }
        else
        {
            string StringPos = StandardCords.GetSaveString(posToFindID);
            int Select = ES2.Load<int>("EnviroData?tag=mapMagicOutpost" + StringPos);
            InstantiateOutpost(Select, false);
        }
        DataManager.Instance.SaveFileManager.SetCulture(cultureInfo);
    }

    public void InstantiateOutpost(int index, bool doSave)
    {
        // The clone is parented to this object and its component is enabled explicitly after
        // cloning.
        MapMagicOutpost mmo = Instantiate(mapMagicOutposts[index], transform);
        mmo.enabled = true;

        if (doSave)
        {
            Vector3 pos = transform.position;
            Vector3 posToFindID = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
            ES2.Save(index, "EnviroData?tag=mapMagicOutpost" + StandardCords.GetSaveString(posToFindID));
        }
    }
}
