/*
 * Sets up the fuse part of the power tutorial two seconds after start. It finds the spawned
 * greenhouse and its fused plug socket, gathers the greenhouse fuse box and the four-way
 * corridor's fuse box, and then drives the first fuse switch of the corridor box.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.FuseManagement;
using Evlemex.OccupyMars.TechnologiesSystem.Misc;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Tutorial
{
    public class PowerTutorialFuseHelper : MonoBehaviour
    {
        #region PUBLIC VARIABLES

        public PowerPlugSocketWithFuse targetPlug;
        public List<FuseBox> fuseBoxes = new List<FuseBox>();

        #endregion
        #region PRIVATE USAGE

        [SerializeField] private GameObject greenhouse;

        #endregion

        private void Start()
        {
            StartCoroutine(SetupFuseTutorial());
        }

        private IEnumerator SetupFuseTutorial()
        {
            // The wait uses scaled time, so a timeScale of 0 holds it back; the name lookups below
            // need the clone objects to exist by then.
            yield return new WaitForSeconds(2f);
            greenhouse = GameObject.Find("Greenhouse(Clone)");
            targetPlug = greenhouse.GetComponentInChildren<PowerPlugSocketWithFuse>();

            // Order matters: index 0 is the greenhouse box and index 1 the corridor box used
            // below, which assumes the list starts empty.
            fuseBoxes.Add(greenhouse.GetComponentInChildren<FuseBox>());
            fuseBoxes.Add(GameObject.Find("CorridorFourWayPrefab(Clone)").GetComponentInChildren<FuseBox>());
            // Plays the first fuse switch's animation with false, then runs SwitchAction for fuse
            // 0 on the corridor box.
            fuseBoxes[1].fuses[0].fuseSwitch.PlayAnimation(false);
            fuseBoxes[1].SwitchAction(0);

        }
    }
}
