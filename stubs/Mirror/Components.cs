// Stand-in for Mirror's sync components (NetworkTransform, NetworkTransformUnreliable, NetworkAnimator, Experimental NetworkRigidbody): with the host the only client there is no one to sync to, so they hold their settings and a trigger is set on the local animator.
using UnityEngine;

namespace Mirror
{
    public abstract class NetworkTransformBase : NetworkBehaviour
    {
        [Tooltip("The Transform component to sync. May be on this GameObject or on a child.")]
        public Transform target;

        protected override void OnValidate()
        {
            if (target == null) target = transform;
        }
        public virtual void Awake()
        {
            if (target == null) target = transform;
        }
    }
    public class NetworkTransform : NetworkTransformBase { }
    public class NetworkTransformUnreliable : NetworkTransformBase { }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;

        public void SetTrigger(string triggerName) => Trigger("SetTrigger", triggerName);
        public void SetTrigger(int hash) => Trigger("SetTrigger", hash);
        public void ResetTrigger(string triggerName) => Trigger("ResetTrigger", triggerName);
        public void ResetTrigger(int hash) => Trigger("ResetTrigger", hash);

        // The trigger is set on this side at once, as the owner's does before it reaches the others.
        // (Looked up by name: the Animator's members come from the engine-modules stand-in.)
        void Trigger(string method, object arg)
        {
            if (animator == null) return;
            typeof(Animator).GetMethod(method, new[] { arg.GetType() })?.Invoke(animator, new[] { arg });
        }
    }
}

namespace Mirror.Experimental
{
    public class NetworkRigidbody : NetworkBehaviour
    {
        public Rigidbody target;
    }
}
