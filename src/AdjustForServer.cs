/*
 * When the game runs in batch mode, strips chosen child GameObjects and MonoBehaviours from this
 * object, either the ones listed or everything not listed. Awake or Start triggers this depending
 * on initializeType, and Initialize runs its work at most once.
 */
using System.Collections.Generic;
using Devdog.General.ThirdParty.UniLinq;
using Mirror;
using UnityEngine;

public class AdjustForServer : MonoBehaviour
{
    /// <summary>
    /// With Manual, neither Awake nor Start calls Initialize, so a caller must. Initialize itself
    /// does not check batch mode.
    /// </summary>
    enum InitializeType
    {
        OnAwake,
        OnStart,
        Manual
    }

    /// <summary>
    /// DeleteOnlyFromList destroys only the listed entries. DeleteAllExceptFromList destroys
    /// everything in scope that the list does not contain.
    /// </summary>
    enum DeleteType
    {
        DeleteOnlyFromList,
        DeleteAllExceptFromList
    }

    [SerializeField] InitializeType initializeType;

    [Header("Scripts")]
    [SerializeField] DeleteType scriptsDeleteType;
    [SerializeField] List<MonoBehaviour> scriptsList;
    
    [Header("GameObjects")]
    [SerializeField] DeleteType objectsDeleteType;
    [SerializeField] List<GameObject> objectsList;

    /// <summary>
    /// Set only after a full pass, so later Initialize calls return at once.
    /// </summary>
    bool initialized = false;

    private void Awake()
    {
        if (Application.isBatchMode)
        {
            if(initializeType == InitializeType.OnAwake)
                Initialize();
        }
    }

    private void Start()
    {
        if(Application.isBatchMode)
        {
            if (initializeType == InitializeType.OnStart)
                Initialize();
        }
    }

    void FindAllScripts()
    {
        scriptsList = GetComponentsInChildren<MonoBehaviour>().Where(x => !(x is NetworkBehaviour) && !(x is NetworkIdentity)).ToList();
        scriptsList.Remove(this);
    }

    public void Initialize()
    {
        if (initialized)
            return;

        if(objectsDeleteType == DeleteType.DeleteOnlyFromList)
        {
            foreach(var g in objectsList)
            {
                Destroy(g);
            }
        }
        else if(objectsDeleteType == DeleteType.DeleteAllExceptFromList)
        {
            // Only direct children are checked, not deeper descendants. Destroy is deferred to the
            // end of the frame, so childCount and the indexes stay stable during the loop.
            for(int i = 0; i < transform.childCount; i++)
            {
                GameObject currentObject = transform.GetChild(i).gameObject;

                if (objectsList.Contains(currentObject) == false)
                {
                    Destroy(currentObject);
                }
            }
        }

        if(scriptsDeleteType == DeleteType.DeleteOnlyFromList)
        {
            foreach(var s in scriptsList)
            {
                // A NetworkBehaviour is kept even if it is listed.
                if (s != null && !(s is NetworkBehaviour))
                    Destroy(s);
            }
        }
        else if(scriptsDeleteType == DeleteType.DeleteAllExceptFromList)
        {
            // The scope here is this object and its active children, minus the Mirror network
            // components. This component is excluded below, so the script does not destroy itself.
            foreach(var s in GetComponentsInChildren<MonoBehaviour>().Where(x => !(x is NetworkBehaviour) && !(x is NetworkIdentity)))
            {
                if (s == null)
                    continue;

                if (scriptsList.Contains(s) == false && s != this)
                    Destroy(s);
            }
        }

        initialized = true;
    }
}
