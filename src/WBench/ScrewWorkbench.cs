/*
 * Moves one screw through an unscrew animation and puts it back when the board is repaired.
 * ProceedUnscrew lifts the screw 0.003 above its start over half a second, eased with Sinerp, and
 * Update advances the motion each frame. When the motion ends, processCounter changes with the
 * status and the screw object is switched off. A repair event from GameEvents returns it to its
 * starting local pose in the screwed state.
 */
using UnityEngine;
namespace WBench
{
	public class ScrewWorkbench : MonoBehaviour
	{
		public enum ScrewStatus { screwed, unscrewed, readyToScrew }
	
		public ScrewStatus screwStatus;
		
		[SerializeField] private Transform putOutPosition;
		public Transform PutOutPosition {  get{ return putOutPosition; } }
		[SerializeField] private Transform defaultPosition;
		public Transform DefaultPosition {  get{ return defaultPosition; } }
		[SerializeField] private Transform readyScrewPosition;
		public Transform ReadyScrewPosition {  get{ return readyScrewPosition; } }
		public WBCover Cover;

		public void Init (CaseWorkbench controller)
		{
		}
		
		/// <summary>
		/// Subscribes to the repair event here and unsubscribes in OnDestroy, so the handler is not
		/// left registered after the screw is destroyed.
		/// </summary>
		private void Start ()
		{
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.OnBoardRepaired += RepairFinish;
            startPosition = transform.position;
			localStartingRotation = transform.localRotation;
			localStartingPosition = transform.localPosition;
		}
		
		void OnDestroy(){
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.OnBoardRepaired -= RepairFinish;
		}
		
		private void Update ()
		{
			MoveScrew ();
		}
		
		/// <summary>
		/// World position captured in Start. Each unscrew starts from it, and the motion does not
		/// update it.
		/// </summary>
		public Vector3 startPosition;
		private Vector3 targetPosition;
		private float duration = 0.5f;
		public Vector3 localStartingPosition;
		public Quaternion localStartingRotation;
		/// <summary>
		/// Goes down by one after a readyToScrew motion and up by one after a screwed motion;
		/// RepairFinish sets it back to 1.
		/// </summary>
		public int processCounter;	
		public bool duringProcess = false;
		public bool putOut = false;
		public bool duringScrewInProcess = false;
		private float startTime;
		
		/// <summary>
		/// Progress is elapsed time divided by duration. For example, 0.25 s into a 0.5 s motion
		/// gives 0.5. An unscrewed status at completion becomes readyToScrew with the process still
		/// running, so the next frame ends it through the readyToScrew branch.
		/// </summary>
		public void MoveScrew ()
		{
			if (duringProcess) 
			{
				float persent = (Time.time - startTime) / duration;
				transform.position = Mathfx.Sinerp (startPosition, targetPosition, persent);
				if (persent >= 1) {
					switch (screwStatus) {
						case ScrewStatus.readyToScrew:
							duringProcess = false;
							processCounter--;
							break;
						case ScrewStatus.screwed:
							duringProcess = false;
							processCounter++;
							break;
						case ScrewStatus.unscrewed:
							screwStatus = ScrewStatus.readyToScrew;
							break;
					}
				}
			
				// The screw disappears as soon as a motion ends, leaving only the bookkeeping.
				if (!duringProcess)
				{
                    gameObject.SetActive(false);
                }
			}
		}
		
		/// <summary>
		/// Ignored while a motion is running, so repeated calls cannot restart it. Cover.OnUnScrew
		/// is called when the motion begins, not when it ends.
		/// </summary>
		public void ProceedUnscrew ()
		{
			if (!duringProcess) {
				targetPosition = startPosition;
				targetPosition.y += 0.003f;
				startTime = Time.time;
				duringProcess = true;
				
				Cover.OnUnScrew ();
			}
		}


        /// <summary>
        /// The ID argument is not checked, so every board-repair event resets this screw.
        /// </summary>
        private void RepairFinish(string ID)
        {
            gameObject.SetActive(true);
            transform.localPosition = localStartingPosition;
            transform.localRotation = localStartingRotation;

            processCounter = 1;
            screwStatus = ScrewStatus.screwed;
        }
    }
}
