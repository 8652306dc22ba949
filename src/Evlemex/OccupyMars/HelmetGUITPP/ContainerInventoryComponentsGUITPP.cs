/*
 * Shows a panel listing a container's components while crane mode is on and a container is
 * selected. Either setter passing false hides it, but both flags must be true to show it.
 */
using System;
using UltimateSurvival.GUISystem;
using UnityEngine;

namespace Evlemex.OccupyMars.HelmetGUITPP
{

    [Serializable]
    public class ContainerInventoryComponentsGUITPP : HelmetGUITPPElement
    {
        [SerializeField]
        private ContainerInventoryComponentsPanel containerInventoryComponentsPanel;

        ItemContainer container;

        bool conditionContainer = false;
        bool conditionCraneMode = false;
        public bool ConditionContainer
        {
            protected get => conditionContainer;
            set
            {
                conditionContainer = value; 
                Toggle(value);
            }
        }

        public bool ConditionCraneMode
        {
            protected get => conditionCraneMode;
            set 
            { 
                conditionCraneMode = value;
                Toggle(value);
            }
        }

        protected override void Enable()
        {
            if (conditionContainer && conditionCraneMode)
            {
                base.Enable();
            }
        }

        /// <summary>
        /// Only stores the container; the panel is filled on the next Update, which base Enable
        /// runs, so set this before the conditions turn true.
        /// </summary>
        public void SetInfo(ItemContainer container)
        {
            this.container = container;
        }

        public override void Update()
        {
            // While hidden the panel keeps its last contents; HelmetGUITPP.OnEnable calls this
            // again for an active element.
            if (Actived)
            {
                containerInventoryComponentsPanel.SetInfo(container);
            }
        }
    }
}
