/*
 * Ties a board's case to its cover and screws: Init hands the cover and screws this object, and
 * the screws report back through OnScrewUnscrewed and OnScrewScrewed to keep a running count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
    public class CaseWorkbench : MonoBehaviour, IScrewListener
    {
        public CaseCoverWorkbench CaseCover => caseCover;
        public List<ScrewWorkbench> Screws => screws;
        [SerializeField] private CaseCoverWorkbench caseCover;
        [SerializeField] private List<ScrewWorkbench> screws;

        /// <summary>
        /// Net number of unscrewed screws: each unscrew adds one and each screw-in subtracts one,
        /// with no bounds.
        /// </summary>
        public int unscrewedCounter = 0;
        public BaseVariant controller;
      
        public void Init(BaseVariant controller)
        {
            this.controller = controller;
            unscrewedCounter = 0;
            caseCover.Init(this);
            // Screws are initialized only when the first one is active and enabled; the list must
            // hold at least one entry.
            if (screws[0].isActiveAndEnabled)
            {
                foreach (ScrewWorkbench screw in screws)
                {
                    screw.Init(this);
                }
            }
        }

        public void OnScrewUnscrewed()
        {
            unscrewedCounter++;
        }
        public void OnScrewScrewed()
        {
            unscrewedCounter--;
        }
    }
}
