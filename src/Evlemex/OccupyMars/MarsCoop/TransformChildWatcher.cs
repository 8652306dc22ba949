/*
 * Raises a C# event whenever Unity reports that this object's direct children changed. ChildList
 * gives a snapshot of the current children.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Evlemex.OccupyMars.MarsCoop
{
    public class TransformChildWatcher : MonoBehaviour
    {
        public event System.Action OnTransformChildChanged;
        private List<Transform> childList = new();
        public List<Transform> ChildList
        {
            get
            {
                // The same list instance is cleared and refilled on every read, so a caller
                // holding the list sees it change on the next read.
                childList.Clear();
                for(int i = 0; i < transform.childCount; i++)
                {
                    childList.Add(transform.GetChild(i));
                }
                return childList;
            }
        }
        private void OnTransformChildrenChanged()
        {
            OnTransformChildChanged?.Invoke();
        }
    }
}
