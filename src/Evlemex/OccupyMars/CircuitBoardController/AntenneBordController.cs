/*
 * Drives an antenna circuit board. Its two monitors show only while it is installed and not
 * broken, and interacting ends the linked AntennaController's take-board or put-on-board quest
 * step. It also swings a door open and shut. SetSender must run first, because the quest checks
 * read the sender and DoorInteract uses the door's DoOnInteract. Start subscribes to the quest
 * controller's campaign start, and OnDestroy unsubscribes.
 */
using DG.Tweening;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.Utils;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.CircuitBoardController {
	public class AntenneBordController : BoardController {

		public Transform door;
		public Monitor2 panel;
		public Monitor2 LargePanel;

		private DoOnInteract doorInteraction;
		private bool isOpen = false;

		private AntennaController sosSender;

		public void SetSender(AntennaController value) {
			this.sosSender = value;
		    this.doorInteraction = this.door.GetComponent<DoOnInteract>();
		}

		public override void Start () {
			base.Start ();
			base.Init ();
			if(MonoSingleton<QuestController>.Instance)
				MonoSingleton<QuestController>.Instance.OnCampaignInit += CampaignInit;
		}


		/// <summary>
		/// The board counts as broken until the sender's RepairBoard quest has ended.
		/// </summary>
		private void CampaignInit() {
			if(MonoSingleton<QuestController>.Instance)
				this.isBroken = !MonoSingleton<QuestController>.Instance.CheckIsEnd(this.sosSender.RepairBoard);
			
			this.panel.gameObject.SetActive (this.isInstalled && !this.isBroken);
			this.LargePanel.gameObject.SetActive (this.isInstalled && !this.isBroken);
		}

		/// <summary>
		/// After the base interaction, an installed board may end the put-on-board quest and an
		/// uninstalled one the take-board quest, each only if the quest controller allows it.
		/// </summary>
		[ContextMenu ("Interact")]
		public override void OnInteract (PlayerEventHandler player) {
			base.OnInteract (player);
			if (this.isInstalled && MonoSingleton<QuestController>.Instance) {
				if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd (this.sosSender.PutOnBoard.name)) {
					MonoSingleton<QuestController>.Instance.QuestEnd (this.sosSender.PutOnBoard.name);
				}
			} else {
				if (!this.isInstalled && MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.CheckCanSetEnd (this.sosSender.TakeBoard.name)) {
					MonoSingleton<QuestController>.Instance.QuestEnd (this.sosSender.TakeBoard.name);
				}
			}
			this.panel.gameObject.SetActive (this.isInstalled && !this.isBroken);
			this.LargePanel.gameObject.SetActive (this.isInstalled && !this.isBroken);
		}



		public override void OnRaycastStart (PlayerEventHandler player, bool allowInteraction)
		{
			base.OnRaycastStart (player, allowInteraction);
			GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

			// Crosshair message 0 offers pick-up for an installed board and use otherwise.
			if (isInstalled)
			{
				GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.PickUp));
			}
			else
			{
				GameController.Crossair.listOfMessages [0].SetText (Language.Get (KeyTranslation.Use));
			}
		}

		public override void OnRaycastUpdate (PlayerEventHandler player, bool allowInteraction)
		{
			base.OnRaycastUpdate (player, allowInteraction);
			GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
		}

		public override void OnRaycastEnd(PlayerEventHandler player)
		{
			base.OnRaycastEnd(player);
			GameController.Crossair.listOfMessages[0].Toggle(false, false);
		}

		/// <summary>
		/// Rotates the door to -120 degrees on local Z over one second, or back to 0, setting the
		/// prompt to the opposite action before flipping isOpen.
		/// </summary>
		public void DoorInteract() {
			if (!this.isOpen) {
				this.door.DOLocalRotate (new Vector3 (0, 0, -120), 1);
				this.doorInteraction.InteractionText = KeyTranslation.Close;
			} else {
				this.door.DOLocalRotate (new Vector3 (0, 0, 0), 1);
				this.doorInteraction.InteractionText = KeyTranslation.Open;
			}
			isOpen = !isOpen;
		}

		public override void OnDestroy() {
			base.OnDestroy ();
			if(MonoSingleton<QuestController>.Instance)
				MonoSingleton<QuestController>.Instance.OnCampaignInit -= CampaignInit;
		}
	}
}
