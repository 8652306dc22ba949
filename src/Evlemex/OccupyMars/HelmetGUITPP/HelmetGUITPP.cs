/*
 * MonoBehaviour that owns one instance of each helmet third-person element, created inline and
 * filled by Unity serialization, and exposes them through read-only properties so game code can
 * set their condition flags. Enabling the component turns on every canvas in tppCanvases and
 * re-runs Update on the container panel, tipper, unload-zone and autograb elements if they are
 * already active, so their text and panels match the current state after the helmet view was
 * hidden. Disabling turns those canvases off but leaves each element's active flag and objects as
 * they are.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    public class HelmetGUITPP : MonoBehaviour
    {
        [SerializeField]
        BuildStepByStepGUITPP buildStepByStepGUITPP = new BuildStepByStepGUITPP();
        public BuildStepByStepGUITPP BuildStepByStepGUITPP { get => buildStepByStepGUITPP;}

        [SerializeField]
        ContainerInventoryComponentsGUITPP containerInventoryComponentsGUITPP = new ContainerInventoryComponentsGUITPP();
        public ContainerInventoryComponentsGUITPP ContainerInventoryComponentsGUITPP { get => containerInventoryComponentsGUITPP;}

        [SerializeField]
        UnloadZoneMessageGUITPP unloadZoneMessageGUITPP = new UnloadZoneMessageGUITPP();
        public UnloadZoneMessageGUITPP UnloadZoneMessageGUITPP { get => unloadZoneMessageGUITPP;}

        [SerializeField]
        TipperFullMessageGUITPP tipperFullMessageGUITPP = new TipperFullMessageGUITPP();
        public TipperFullMessageGUITPP TipperFullMessageGUITPP { get => tipperFullMessageGUITPP; }

        [SerializeField]
        AutograbMessageGUITPP autograbMessageGUITPP = new AutograbMessageGUITPP();
        public AutograbMessageGUITPP AutograbMessageGUITPP { get => autograbMessageGUITPP; }

        [SerializeField]
        CantExitMessageGUITPP cantExitMessageGUITPP = new CantExitMessageGUITPP();
        public CantExitMessageGUITPP CantExitMessageGUITPP { get => cantExitMessageGUITPP; }

        [SerializeField]
        NewLocationMessageGUITPP newLocationMessageGUITPP = new NewLocationMessageGUITPP();
        public NewLocationMessageGUITPP NewLocationMessageGUITPP { get => newLocationMessageGUITPP; }

        [SerializeField]
        CantParkOnTruckMessageGUITPP cantParkOnTruckMessageGUITPP = new CantParkOnTruckMessageGUITPP();
        public CantParkOnTruckMessageGUITPP CantParkOnTruckMessageGUITPP { get => cantParkOnTruckMessageGUITPP; }

        [SerializeField]
        BrokenBoardMessageGUITPP brokenBoardMessageGUITPP = new BrokenBoardMessageGUITPP();
        public BrokenBoardMessageGUITPP BrokenBoardMessageGUITPP { get => brokenBoardMessageGUITPP; }

        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private List<Canvas> tppCanvases;

        void OnEnable()
        {
            // Every entry is enabled, so the list must be assigned in the inspector and hold no
            // null entries.
            foreach(var c in tppCanvases)
            {
                c.enabled = true;
            }
            // Only elements already shown are refreshed here; hidden ones get updated by their own
            // Enable when a condition turns them on.
            if (containerInventoryComponentsGUITPP.Actived)
            {
                containerInventoryComponentsGUITPP.Update();
            }
            if (tipperFullMessageGUITPP.Actived)
            {
                tipperFullMessageGUITPP.Update();
            }
            if (unloadZoneMessageGUITPP.Actived)
            {
                unloadZoneMessageGUITPP.Update();
            }
            if (autograbMessageGUITPP.Actived)
            {
                autograbMessageGUITPP.Update();
            }
        }

        void OnDisable()
        {
            // Element state is untouched, so when the component is enabled again the elements
            // reappear as they were.
            foreach(var c in tppCanvases)
            {
                c.enabled = false;
            }
        }
    }
}
