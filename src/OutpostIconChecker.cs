/*
 * Tracks an outpost's map icon colour through visited, damaged and destroyed states. On enable it
 * loads the visited flag from a position key and starts a once-per-second check of the registered
 * buildings. The first missing building turns the icon to the damaged colour, and once all are
 * gone the icon turns to the destroyed colour and the check stops. A player entering the trigger
 * marks an undamaged outpost as visited and saves that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutpostIconChecker : MonoBehaviour
{
    public List<GameObject> buildingList = new List<GameObject>();
    public SpriteRenderer icon;
    public Color Visit = Color.yellow;
    public Color damaged = new Color(1,0.5f,0);
    public Color destroyed = Color.red;
    public bool visited;
    public bool wasDamaged;
    bool checking;

    private Coroutine checkCoroutine;
    private WaitForSeconds checkTime = new WaitForSeconds(1f);
    void OnEnable()
    {
        Load();
        // Any running check is stopped first, so only one loop runs per enable.
        if(checkCoroutine != null)
        {
            StopCoroutine(checkCoroutine);
            checkCoroutine = null;
        }

        checkCoroutine = StartCoroutine(CheckConstructionEn());
    }

    private void OnDisable()
    {
        if (checkCoroutine != null)
        {
            StopCoroutine(checkCoroutine);
            checkCoroutine = null;
        }
    }

    void Save()
    {
        if (visited)
        {
            Vector3 pos = transform.position;
            Vector3 posToFindID = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
            ES2.Save(true, "EnviroData?tag=visitedOutpost" + StandardCords.GetSaveString(posToFindID));
        }
    }

    void Load()
    {
        Vector3 pos = transform.position;
        // Only the visited flag is read back; a missing key leaves the icon and the flag
        // unchanged.
        Vector3 posToFindID = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        if (ES2.Exists("EnviroData?tag=visitedOutpost" + StandardCords.GetSaveString(posToFindID)))
        {
            visited = true;
            icon.color = Visit;
        }
    }

    public void AddToBuildingList(GameObject buildinAdd)
    {
        // Only objects carrying OutpostDestroyedObject are tracked.
        if (buildinAdd.GetComponent<OutpostDestroyedObject>() != null)
        {
            buildingList.Add(buildinAdd);
        }
    }

    IEnumerator CheckConstructionEn()
    {
        while (true)
        {
            yield return checkTime;
            if (wasDamaged)
            {
                bool destroyedOutpost = true;
                foreach (var item in buildingList)
                {
                    // Destroyed Unity objects compare equal to null, so any surviving building
                    // keeps the outpost merely damaged.
                    if (item != null)
                    {
                        destroyedOutpost = false;
                        break; ;
                    }
                }
                if (destroyedOutpost)
                {
                    OutpostDestroyed();
                    // Leaving the loop ends the coroutine, so the destroyed colour is final.
                    break;
                }
            }
            else
            {
                // With an empty buildingList no building is ever missing, so the outpost never
                // turns damaged.
                bool damagedOutpost = false;
                foreach (var item in buildingList)
                {
                    if (item == null)
                    {
                        damagedOutpost = true;
                        break;
                    }
                }
                if (damagedOutpost)
                {
                    OutpostDamaged();
                    wasDamaged = true;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == LayerMask.NameToLayer("PlayerLayer"))
        {
            // A damaged outpost is not recoloured to the visited colour.
            if (!visited && !wasDamaged)
            {
                icon.color = Visit;
                visited = true;
                Save();
            }
        }
    }

    public void OutpostDamaged()
    {
        icon.color = damaged;
    }

    public void OutpostDestroyed()
    {
        icon.color =destroyed;
    }
}
