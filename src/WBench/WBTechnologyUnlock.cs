/*
 * Four seconds after Awake, removes one "Blueprint" item from the main inventory, hides this
 * object and resets the tablet's position, after first fetching the tech tree controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Evlemex.OccupyMars.TechTree;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace WBench
{
    public class WBTechnologyUnlock : MonoBehaviour
    {
        public List<Button> technology;
        public int pointsfromTablet = 2;
        public TreeController techtreeController;
        public BaseVariant Tablet;

        public void OnStartRepair()
        {
            techtreeController = GameControllerSecond.TechTreeController;
        }
        private void Awake()
        {
            // Awake runs only once per object, so activating it again later does not restart the
            // timer.
            StartCoroutine(finishrepair());
        }
        private IEnumerator finishrepair()
        {

            yield return new WaitForSeconds(4f);
            techtreeController = GameControllerSecond.TechTreeController;
            MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems("Blueprint", 1);
            gameObject.SetActive(false);
            Tablet.ResetPosition();
        }
    }
}
