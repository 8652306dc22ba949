/*
 * Raises a UnityEvent carrying the sibling FPObject every time this GameObject is enabled or
 * disabled, so listeners can follow which first-person object is currently active.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.MarsCoop
{
    [RequireComponent(typeof(FPObject))]
    public class NotifyOnEnableDisableFPObject : MonoBehaviour
    {
        [SerializeField]
        private FPObject fpObject;

        [SerializeField] 
        private UnityEvent<FPObject> onEnableEvent = new UnityEvent<FPObject>();
        
        [SerializeField] 
        private UnityEvent<FPObject> onDisableEvent = new UnityEvent<FPObject>();

        public UnityEvent<FPObject> OnEnableEvent => onEnableEvent;
        public UnityEvent<FPObject> OnDisableEvent => onDisableEvent;

        private void Awake()
        {
            // Replaces any inspector value; Awake runs before the first OnEnable, so the events
            // carry this object's own FPObject.
            fpObject = GetComponent<FPObject>();
        }

        private void OnEnable()
        {
            onEnableEvent?.Invoke(fpObject);
        }

        private void OnDisable()
        {
            onDisableEvent?.Invoke(fpObject);
        }
    }
}
