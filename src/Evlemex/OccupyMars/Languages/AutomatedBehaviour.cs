/*
 * Lazy singleton base for Unity components. Instance first looks for an existing T in the scene,
 * and if none exists it creates a GameObject named after T's full name and adds a T to it. Awake
 * registers the first instance and marks it Initialized.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Languages
{
    public class AutomatedBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        protected bool Initialized { get; private set; }

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = GameObject.FindObjectOfType<T>();
                }

                if (instance == null)
                {
                    var go = new GameObject(typeof(T).FullName);
                    instance = go.AddComponent<T>();
                }

                return instance;
            }
        }

        // Must call base.Awake() in derived classes
        protected virtual void Awake()
        {
            if (instance != null && instance != (this as T))
            {
                // A second component of the same type removes only itself, not its GameObject, and
                // never becomes Initialized.
                Destroy(this);
                return;
            }
             
            instance = this as T;
            Initialized = true;
        }
    }
}
