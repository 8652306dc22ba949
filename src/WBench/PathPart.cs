/*
 * Repairs a broken track in two steps. The player first drags a soldering cursor along a chain of
 * checkpoints, then measures the result with a multimeter at both PathEndingPoints. BreakPart
 * draws the line through the checkpoints and enables the indicator. While the soldering tool is
 * held, Update calls MoveRenderer, which shortens the line as the cursor advances. OnStageDone
 * drops finished checkpoints until only the last pair is left, then ends the interaction. Once
 * both ends report a multimeter, WaitForFinishMeasurement shows staged progress, returns the tools
 * and calls OnRepairFinished, which notifies the listener.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using WBench;


namespace WBench
{
    public class PathPart : BasePart, IPathEnd
    {
        public LineRenderer lineRenderer;
        [SerializeField] private List<Transform> checkpoints;
        public List<Transform> Checkpoints { get { return checkpoints; } }
        [SerializeField] private List<PathEndingPoint> pathEndings;
        public List<PathEndingPoint> PathEndings { get { return pathEndings; } }
        public BoxCollider currentCollider;
        public MeshRenderer sphereIndicator;
        private bool underInteraction;
        /// <summary>
        /// Set only while soldering is in progress; it is the controller that Update passes to
        /// MoveRenderer.
        /// </summary>
        private WorkbenchTable currentController;
        /// <summary>
        /// Highest progress reached on the current segment, so moving the cursor backwards never
        /// lengthens the line again.
        /// </summary>
        private float previousProgress;
        private Camera currentCamera;
        private WorkbenchTable controller;
        public bool duringRepair;



        /// <summary>
        /// Keeps the controller for later UI updates and measurement locking, resets the part to
        /// unbroken and hidden, and links both path endings back to this part as their listener.
        /// </summary>
        public override void Init(IVariantPart list, WorkbenchTable controller)
        {
            base.Init(list, controller);
            this.controller = controller;
            isBroken = false;
            currentCollider.enabled = false;
            sphereIndicator.gameObject.SetActive(false);

            foreach (PathEndingPoint pathEnd in pathEndings)
            {
                pathEnd.Init(this);
            }
        }
		
		public override void Start ()
		{
			base.Start();
			underInteraction = false;
		}



        private void Update()
        {
            if (underInteraction)
            {
                MoveRenderer(currentController);
            }
        }

        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);
            var currController = controller as WorkbenchTable;
            if(currentCamera == null)
            {
                currentCamera = currController.cam;
            }

            // Only the soldering tool starts line following; any other tool just shows a warning
            // at the cursor.
            if(currController.currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.Soldering)
            {
                currentController = currController;
                underInteraction = true;
                currController.currentToolInUse.tool.ActivateUsingEffects(true);
                sphereIndicator.material.color = Color.green;
                duringRepair = true;
            }
            else
            {
                currController.ShowNotification(controller.cubeToFollow.transform, Language.Get(KeyTranslation.WrongTool),1f, WorkbenchEnums.NotificationType.Warning);
            }
            
        }

        /// <summary>
        /// Expects a tool to be in use, since it switches off that tool's effects without a null
        /// check.
        /// </summary>
        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);

            var currController = controller as WorkbenchTable;

            currentController = null;
            underInteraction = false;
            currController.currentToolInUse.tool.ActivateUsingEffects(false);
            sphereIndicator.material.color = Color.red;
            duringRepair = false;
        }

		/// <summary>
		/// Draws the full checkpoint line before flagging the part broken, then refreshes the
		/// bad-components list so the UI shows it.
		/// </summary>
		public override void BreakPart ()
		{
			base.BreakPart ();
            CreateRenderer();
            isBroken = true;
			currentCollider.enabled = true;
			sphereIndicator.gameObject.SetActive (true);
			
			controller.uIController.UpdateBadComponentsList ();
		}

		/// <summary>
		/// Works only on the XZ plane, so height differences are ignored. Progress runs from 0 at
		/// checkpoint 0 to 1 at checkpoint 1. For example, if the two are 0.1 apart and the cursor
		/// is 0.025 from checkpoint 1, progress is (0.1 - 0.025) / 0.1 = 0.75. Line vertex 0, the
		/// collider centre and the indicator are then placed 75% of the way along.
		/// </summary>
		public void MoveRenderer(WorkbenchTable controller)
        {
            if (checkpoints.Count < 2 || controller.currentToolInUse == null)
                return;

            var currentPos = new Vector3(controller.cubeToFollow.transform.position.x, 0, controller.cubeToFollow.transform.position.z);
            // Despite its name, this is checkpoint 1: the end of the current segment.
            var firstCheckpoint = new Vector3(checkpoints[1].transform.position.x, 0, checkpoints[1].transform.position.z);
            float distance = Vector3.Distance(currentPos, firstCheckpoint);

            var allDist = new Vector3(checkpoints[0].transform.position.x, 0, checkpoints[0].transform.position.z);
            var finalCheckpoint = new Vector3(checkpoints[1].transform.position.x, 0, checkpoints[1].transform.position.z);
            float distanceFromStart = Vector3.Distance(allDist, finalCheckpoint);

            float progress = (distanceFromStart - distance) / distanceFromStart;

            // Closer than 0.003 counts as arriving, and the stage ends before any position update.
            if (distance < 0.003f)
            {
                OnStageDone();
                return;
            }

            // Progress that would move back along the segment is ignored; only forward motion
            // updates the line.
            if (progress < previousProgress)
                return;


            Vector3 newTransform = Vector3.Lerp(checkpoints[0].localPosition, checkpoints[1].localPosition, progress);
            lineRenderer.SetPosition(0, newTransform);
            currentCollider.center = newTransform;
            sphereIndicator.gameObject.transform.localPosition = newTransform;
            // Turns the indicator to face the camera.
            var relation = currentCamera.transform.position - sphereIndicator.gameObject.transform.position;
            Quaternion rotation = Quaternion.LookRotation(relation);
            sphereIndicator.gameObject.transform.rotation = rotation;
            previousProgress = progress;
            
            // This check can only pass when the earlier 0.003 check has already returned, so in
            // practice it never triggers.
            if (distance < 0.002f)
            {
                OnStageDone();
            }


        }

        /// <summary>
        /// Uses local checkpoint positions, so the LineRenderer is expected to draw in local space.
        /// </summary>
        public void CreateRenderer()
        {
            lineRenderer.positionCount = checkpoints.Count;
            for (int i = 0; i < checkpoints.Count; i++)
            {
                lineRenderer.SetPosition(i, checkpoints[i].localPosition);
            }
        }

        /// <summary>
        /// Each ending adds 1 while a multimeter sits on it, so a total of 2 means both ends of a
        /// two-ended path are being measured.
        /// </summary>
        public void OnMultimeterUse()
        {
            int measured = 0;
            foreach (var end in pathEndings)
            {
                measured += end.measured;
            }            
            if(measured == 2)
            {
                StartCoroutine(WaitForFinishMeasurement());
            }
        }

        /// <summary>
        /// Stops the workbench from closing and blocks the parked tools while four progress notes
        /// and a finish note appear over about 3.5 real seconds. Real time is used so a paused
        /// timescale does not stall it. The tools are then released with isDone, so both endings
        /// hide.
        /// </summary>
        IEnumerator WaitForFinishMeasurement()
        {
            controller.canClose = false;
            foreach (var end in pathEndings)
            {
                end.usedTool.canInteract = false;
            }
            pathEndings[0].RespawnNotification(pathEndings[0].transform, Language.Get(KeyTranslation.Measure0Percent), 2f, WorkbenchEnums.NotificationType.Warning);
            yield return new WaitForSecondsRealtime(1f);
            pathEndings[0].RespawnNotification(pathEndings[0].transform, Language.Get(KeyTranslation.Measure33Percent), 2f, WorkbenchEnums.NotificationType.Warning);
            yield return new WaitForSecondsRealtime(1f);
            pathEndings[0].RespawnNotification(pathEndings[0].transform, Language.Get(KeyTranslation.Measure66Percent), 2f, WorkbenchEnums.NotificationType.Warning);
            yield return new WaitForSecondsRealtime(1f);
            pathEndings[0].RespawnNotification(pathEndings[0].transform, Language.Get(KeyTranslation.Measure100Percent), 2f, WorkbenchEnums.NotificationType.Warning);

            yield return new WaitForSecondsRealtime(0.5f);
            pathEndings[0].RespawnNotification(pathEndings[0].transform, Language.Get(KeyTranslation.Finished), 2f, WorkbenchEnums.NotificationType.Information);

            foreach (var end in pathEndings)
            {
				end.usedTool.canInteract = true;
				end.RestoreTool (true);
            }

            controller.canClose = true;
			OnRepairFinished ();
		}

        /// <summary>
        /// With more than two checkpoints, the one just reached is dropped and the next segment
        /// begins at zero progress. For example, four checkpoints need three stages. At the final
        /// pair, soldering stops and the line and indicator are hidden.
        /// </summary>
        public void OnStageDone()
        {
            if(checkpoints.Count > 2)
            {
                checkpoints.RemoveAt(0);
                CreateRenderer();
                // The indicator jumps to the new first checkpoint, the start of the next segment.
                sphereIndicator.gameObject.transform.position = checkpoints[0].position;
                previousProgress = 0;
            }
            else
            {
                StopInteraction(currentController);
                underInteraction = false;
                sphereIndicator.gameObject.SetActive(false);
                lineRenderer.enabled = false;
                OnRepairFinished ();
			}
        }

        /// <summary>
        /// Shows both endings so the multimeter step can begin.
        /// </summary>
        public void OnStageFinished()
        {
            foreach (var end in pathEndings)
            {
                end.ActivateMeasureState(true);
            }
        }
		
		/// <summary>
		/// listener is set through Init, so Init must have received a non-null listener before a
		/// repair can finish.
		/// </summary>
		public override void OnRepairFinished ()
		{
			base.OnRepairFinished ();
            listener.OnPartRepairFinished (this) ;
		}
	}
}
