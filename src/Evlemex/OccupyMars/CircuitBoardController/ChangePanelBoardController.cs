/*
 * Adds three optional canvases to a board slot and shows exactly one of them for each state:
 * working, broken or missing. Start runs Init after the base setup so the prop matches isInstalled
 * from the start.
 */
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.States;
using UnityEngine;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class ChangePanelBoardController : BoardController
    {

        [SerializeField] protected GameObject canvas = null;
        [SerializeField] protected GameObject brokenCanvas = null;
        [SerializeField] protected GameObject missingBoardCanvas = null;

        public override void Start()
        {
            base.Start();
            Init();
        }

        /// <summary>
        /// Broken takes precedence over installed. A broken board shows only brokenCanvas, an
        /// installed working board shows only canvas, and a board that is not installed shows only
        /// missingBoardCanvas; unassigned canvases are skipped.
        /// </summary>
        protected override void SetVisualState()
        {
            base.SetVisualState();
            if (!isBroken)
            {
                if (isInstalled)
                {
                    if (canvas)
                    {
                        canvas.SetActive(true);
                    }
                    if (missingBoardCanvas)
                    {
                        missingBoardCanvas.SetActive(false);
                    }
                    if (brokenCanvas)
                    {
                        brokenCanvas.SetActive(false);
                    }
                }
                else
                {
                    if (canvas)
                    {
                        canvas.SetActive(false);
                    }
                    if (missingBoardCanvas)
                    {
                        missingBoardCanvas.SetActive(true);
                    }
                    if (brokenCanvas)
                    {
                        brokenCanvas.SetActive(false);
                    }
                }
            }
            else
            {
                if (canvas)
                {
                    canvas.SetActive(false);
                }
                if (missingBoardCanvas)
                {
                    missingBoardCanvas.SetActive(false);
                }
                if (brokenCanvas)
                {
                    brokenCanvas.SetActive(true);
                }
            }
        }
    }
}
