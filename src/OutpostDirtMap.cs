/*
 * Collects the renderers under the configured dirty-part parents and carries a flag for whether
 * the outpost has clean parts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OutpostDirtMap : MonoBehaviour
{
    [SerializeField] bool haveCleanParts;

    [SerializeField] List<GameObject> dirtyObjectsParents;

    private List<Renderer> renderers = new List<Renderer>();
    public bool HaveCleanParts
    {
        get
        {
            return haveCleanParts;
        }
        set
        {
            haveCleanParts = value;
        }
    }

    /// <summary>
    /// Rebuilds and returns the same list object each time, so a previous result is overwritten by
    /// the next call.
    /// </summary>
    public List<Renderer> GetRenderers()
    {
        renderers.Clear();
        foreach (var item in dirtyObjectsParents)
        {
            renderers.AddRange(item.GetComponentsInChildren<Renderer>().ToList());
        }

        return renderers;
    }
}
