/*
 * Debug helper: on the LateUpdate frame where its counter reaches delay, it initializes Language
 * and logs the lookup of wordToSearch.
 */
using Evlemex.OccupyMars.Languages;
using UnityEngine;

namespace Evlemex.OccupyMars.Languages.New
{
    public class TestLanguage : MonoBehaviour
    {
        [Header("Query")]
        [SerializeField] private string wordToSearch;
        [SerializeField] private int delay;

        private int _cnter = 0;
        void LateUpdate()
        {
            if (_cnter == delay)
            {
                Language.Init();
                var query = Language.Get(wordToSearch);
                Debug.Log("Searched word => " + query);
            }

            // The counter keeps rising, so the lookup runs once; a negative delay never matches.
            _cnter++;
        }
    }
}
