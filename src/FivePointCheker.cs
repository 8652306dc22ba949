/*
 * Counts how many trigger colliders are touching each rock or grabbable object and keeps the tally
 * in a dictionary held by point0, so every checker sharing that point0 updates one record. Each
 * entry maps the object carrying the found component to a pair. Key is the overlap count, kept
 * between 0 and 6. Value is the largest grabber opening seen while the object was touched. Exits
 * decrement the count and drop the entry when it reaches zero.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class FivePointCheker : MonoBehaviour
{
    public List<Collider> ignoringCollidersList = new List<Collider>();
    public FivePointChekerPoint0 point0;

    /// <summary>
    /// Looks for RockStats on the collider's object, then on its parents, and only then tries
    /// GrabbableObject the same way. The out value is the object holding the first match, and false
    /// means neither component was found.
    /// </summary>
    protected bool FindReferences(Collider other, out GameObject objectWithScript)
    {
        GrabbableObject grabbableObjectWithScript = null;
        RockStats rockStats = other.gameObject.GetComponent<RockStats>();
        objectWithScript = null;

        if (!rockStats)
        {
            rockStats = other.gameObject.GetComponentInParent<RockStats>();

            if (!rockStats)
            {
                grabbableObjectWithScript = other.gameObject.GetComponent<GrabbableObject>();
                if (!grabbableObjectWithScript)
                {
                    grabbableObjectWithScript = other.gameObject.GetComponentInParent<GrabbableObject>();

                    if (!grabbableObjectWithScript)
                    {
                        return false;
                    }

                    objectWithScript = grabbableObjectWithScript.gameObject;
                }
                else
                {
                    objectWithScript = grabbableObjectWithScript.gameObject;
                }
            }
            else
            {
                objectWithScript = rockStats.gameObject;
            }
        }
        else
        {
            objectWithScript = rockStats.gameObject;
        }

        return true;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (!FindReferences(other, out GameObject objectWithScript))
        {
            return;
        }

        if (point0.touchedObjects.ContainsKey(objectWithScript))
        {
            // Example: an entry of (2, 30) with a GrabberOpenValue of 45.7 becomes (3, 45),
            // because the int cast truncates the float and the larger opening wins.
            point0.touchedObjects[objectWithScript] = new KeyValuePair<int, int>(
                Mathf.Clamp(point0.touchedObjects[objectWithScript].Key + 1, 0, 6),
                Mathf.Max(point0.touchedObjects[objectWithScript].Value,
                    (int)MonoSingleton<CrainManipulation>.Instance.GrabberOpenValue));
        }
        else
        {
            point0.touchedObjects.Add(objectWithScript, new KeyValuePair<int, int>(1,
                (int)MonoSingleton<CrainManipulation>.Instance.GrabberOpenValue));
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        if (!FindReferences(other, out GameObject objectWithScript))
        {
            return;
        }

        // Exits for objects with no entry are ignored, so an exit never creates one.
        if (point0.touchedObjects.ContainsKey(objectWithScript))
        {
            point0.touchedObjects[objectWithScript] = new KeyValuePair<int, int>(
                Mathf.Clamp(point0.touchedObjects[objectWithScript].Key - 1, 0, 6),
                point0.touchedObjects[objectWithScript].Value);

            if (point0.touchedObjects[objectWithScript].Key == 0)
            {
                point0.touchedObjects.Remove(objectWithScript);
            }
        }
    }
}
