/*
 * Toggles two inspector-set lists of GameObjects when the module's Active flag changes, checked on
 * every Update. A private latch makes each change act only once. Turning active switches on the
 * entries of enableList, and turning inactive switches off the entries of disableList. Later
 * frames in the same state do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELLANOR.VehiclePhysics2.Modules.ModuleNvhEnaDis
{
    [System.Serializable]
    public class ModuleNvhEnaDis : VehicleModule
    {
        /// <summary>
        /// Latch for the last applied state. It starts false, so a module that is inactive from the
        /// start never runs the loop in DeActivete.
        /// </summary>
        private bool enabled = false;

        #region Configuration
        public List<GameObject> enableList = new List<GameObject>();
        public List<GameObject> disableList = new List<GameObject>();

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update()
        {
            if (!Active)
            {
                DeActivete();
                return;
            }

            Activete();
        }
        public override void FixedUpdate()
        {
            if (!Active) return;
        }



        private void Activete()
        {
            if (!enabled)
            {
                if (enableList.Count > 0)
                {
                    for (int i = 0; i < enableList.Count; i++)
                    {
                        // Null list entries are skipped rather than throwing.
                        if (enableList[i] != null)
                        {
                            enableList[i].gameObject.SetActive(true);
                        }
                    }
                }
                enabled = true;
            }
        }

        /// <summary>
        /// Only disableList is touched here, so objects switched on by Activete stay on unless they
        /// are also listed in disableList.
        /// </summary>
        private void DeActivete()
        {
            if (enabled)
            {
                if (disableList.Count > 0)
                {
                    for (int i = 0; i < disableList.Count; i++)
                    {
                        if (disableList[i] != null)
                        {
                            disableList[i].SetActive(false);
                        }
                    }
                }
                enabled = false;
            }
        }
        #endregion



        #region Miscellaneous
        public override ModuleCategory GetModuleCategory()
        {
            return ModuleCategory.EnaDis;
        } 
    }
    #endregion
}
