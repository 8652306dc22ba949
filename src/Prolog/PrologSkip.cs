/*
 * Publishes the most recently started instance through Instance and caches its SkipCutscene; both
 * stay null until Start runs.
 */
using UnityEngine;

namespace Prolog
{
    public class PrologSkip : MonoBehaviour
    {
        public static PrologSkip Instance;

        [HideInInspector]
        public SkipCutscene skipCutscene;

        void Start()
        {
            Instance = this;
            skipCutscene = GetComponent<SkipCutscene>();
        }
    }
}
