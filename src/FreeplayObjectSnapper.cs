/*
 * Places freeplay objects on terrain and can save their positions with ES2. SnapToTerrainXZ shifts
 * the object by startOffset minus the terrain's position. SnapToTerrain snaps it down by raycast,
 * and if that fails it retries every two seconds on a DataManager coroutine. With save set, Start
 * hooks Load and Save to DataManager events; these store coords under a key built from the
 * object's name and, with saveChildren, the coords of snappers beneath it, matched by name on
 * load.
 */
using UnityEngine;
using UltimateSurvival;
using System.Collections;
using Freeplay.Data;
using System;
using System.Collections.Generic;

public class FreeplayTerrainSnapper : MonoBehaviour
{
    [SerializeField]
    private float heightOffset = 0.5f;
    [SerializeField]
    private bool snapY = true;
    [SerializeField]
    private bool snapXZ = true;
    [SerializeField]
    private Vector3 startOffset;
    [SerializeField]
    private bool save;
    [SerializeField]
    private bool saveChildren;

    /// <summary>
    /// Acts only when snapXZ is set; startOffset (0,0,5) with terrain at (100,0,100) moves the
    /// object by (-100,0,-95).
    /// </summary>
    public void SnapToTerrainXZ(SingleTerrainType freeplayTerrainType)
    {
        if (snapXZ)
        {
            this.transform.position += startOffset;
            this.transform.position -= freeplayTerrainType.terrainPosition;
        }
    }

    public void SnapToTerrain(SingleTerrainType freeplayTerrainType)
    {
        if (snapY)
        {
            SetYPosition();
        }
    }

    private void SetYPosition()
    {
        Vector3 currentPos = transform.position;
        // A failed first snap hands retries to a coroutine owned by DataManager.Instance, so they
        // do not depend on this object being active.
        if (!transform.SnapToTerrain(1000, 1000, out RaycastHit hit, new Vector3(0, heightOffset, 0)))
        {
            DataManager.Instance.StartCoroutine(SetYPositionEnumerator());
        }
    }

    IEnumerator SetYPositionEnumerator()
    {
        bool hasPositionBeenSet = false;
        // Loops until a snap succeeds, with no limit on attempts.
        while (!hasPositionBeenSet) 
        {
            yield return new WaitForSeconds(2);
            hasPositionBeenSet = transform.SnapToTerrain(1000, 1000, out RaycastHit hit, new Vector3(0, heightOffset, 0));
        }
    }

    private void Start()
    {
        if (save)
        {
            // Subscribed only when save is set, and OnDestroy removes the same pair so the
            // handlers do not outlive the object.
            DataManager.OnLoadData += Load;
            DataManager.OnSaveData += Save;
        }
    }

    private void OnDestroy()
    {
        if (save)
        {
            DataManager.OnLoadData -= Load;
            DataManager.OnSaveData -= Save;
        }
    }

    private void Load()
    {
        try
        {
            // The object's name is the key, so two saved snappers with the same name share one
            // record.
            var guid = this.name;
            if (ES2.Exists("EnviroData?tag=FTS" + guid))
            {
                this.transform.position = StandardCords.GetRelativePosition(ES2.Load<CordsES2>("EnviroData?tag=FTS" + guid));

                if (saveChildren)
                {
                    var childrenSave = ES2.LoadArray<FreeplayTerrainSnapperChildSaveES2>("EnviroData?tag=FTSChild" + guid);
                    var fts = new List<FreeplayTerrainSnapper>();
                    // GetComponentsInChildren with true includes inactive children and this object
                    // itself.
                    fts.AddRange(GetComponentsInChildren<FreeplayTerrainSnapper>(true));
                    for (int i = 0; i < childrenSave.Length; i++)
                    {
                        // Each saved entry goes to the first snapper found with that name; a saved
                        // name with no match is skipped.
                        var child = fts.Find(s => s.name == childrenSave[i].name);
                        if (child != null)
                        {
                            child.transform.position = StandardCords.GetRelativePosition(childrenSave[i].cord);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // On any exception the failure is logged and positions not yet set stay as they were.
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    private void Save()
    {
        try
        {
            var guid = this.name;
            ES2.Save(new CordsES2(StandardCords.GetCordsPosition(this.transform.position)), "EnviroData?tag=FTS" + guid);

            if (saveChildren)
            {
                var childrenSave = new List<FreeplayTerrainSnapperChildSaveES2>();
                // This object is included here too, so its position is also stored in the children
                // array.
                var fts = GetComponentsInChildren<FreeplayTerrainSnapper>(true);
                foreach (var s in fts)
                {
                    childrenSave.Add(new FreeplayTerrainSnapperChildSaveES2(s.name, new CordsES2(StandardCords.GetCordsPosition(s.transform.position))));
                }
                ES2.Save(childrenSave.ToArray(), "EnviroData?tag=FTSChild" + guid);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }
}

[System.Serializable]
public class FreeplayTerrainSnapperChildSaveES2
{
    public string name;
    public CordsES2 cord;

    public FreeplayTerrainSnapperChildSaveES2()
    {
    }

    public FreeplayTerrainSnapperChildSaveES2(string name, CordsES2 cord)
    {
        this.name = name;
        this.cord = cord;
    }
}
