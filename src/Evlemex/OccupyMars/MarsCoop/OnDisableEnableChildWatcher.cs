/*
 * Holds an inspector-set name and flag; only the name is exposed, read-only, through ObjectName.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class OnDisableEnableChildWatcher : MonoBehaviour
    {
        [SerializeField] private bool autoNameObject;
        [SerializeField] private string objectName;
        public string ObjectName => objectName;
        
    }
}
