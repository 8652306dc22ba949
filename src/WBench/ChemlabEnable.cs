/*
 * Serves as the in-world entry point to the chemistry lab. Interacting with a built piece,
 * empty-handed and not dragging, hides the main camera and player. It then enables ChemlabTable,
 * switches input to workbench mode and hides targets. Update watches for workbench exit input
 * while a player is stored. ExitTable reverses those steps and schedules a short delayed pass that
 * turns off outlines on every workbench and chemlab. The raycast hooks show and clear the use
 * prompt in the first crosshair message slot, under the same conditions as entry.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using Utils;

namespace WBench
{
	public class ChemlabEnable : InteractableObject
	{
		[SerializeField]
		private ChemlabTable chemlabController;

		[SerializeField]
		private Collider activationCollider;

		public GameObject BaseTable;

		[SerializeField]
		private BuildingPiece buildingPiece;

		private Camera mainCamera;

		private PlayerEventHandler currentPlayer;

		public ChemlabTable ChemlabController => chemlabController;

		public override void OnInteract(PlayerEventHandler player)
		{
			if (!(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active))
			{
				// The base table is shown whenever the player is not dragging, even if the build
				// and empty-hand checks below then fail.
				BaseTable.SetActive(value: true);
				base.OnInteract(player);
				MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
				if (buildingPiece.State == PieceState.Builded && player.EquippedItem.Get() == null)
				{
					mainCamera = Camera.main;
					mainCamera.gameObject.SetActive(value: false);
					// A non-null currentPlayer marks the table as occupied. Update only allows
					// exit while it is set.
					currentPlayer = player;
					player.gameObject.SetActive(value: false);
					Cursor.visible = false;
					chemlabController.enabled = true;
					chemlabController.ActivateTable();
					activationCollider.enabled = false;
					MonoSingleton<GameEvents>.Instance.CallOnTableEnter(TableType.Chemlab);
					GameController.Crossair.listOfMessages[0].Toggle(false, false);
					GameController.Crossair.listOfMessages[0].SetText("");
					GameControllerSecond.RewiredInput.setWorkbenchInput();
					GameControllerSecond.TargetManager.HideAllTargets();
				}
			}
		}

		private void Update()
		{
			// Exit is accepted only after a successful entry, because ExitTable relies on
			// mainCamera and currentPlayer from OnInteract.
			if (GameControllerSecond.RewiredInput.inputVarWorkbench.exitDown && currentPlayer != null)
			{
				ExitTable();
			}
		}

		public void ExitTable()
		{
			mainCamera.gameObject.SetActive(value: true);
			chemlabController.DeactivateTable();
			chemlabController.enabled = false;
			currentPlayer.gameObject.SetActive(value: true);
			activationCollider.enabled = true;
			// Cleared so that Update stops reacting to the exit input.
			currentPlayer = null;
			PlayerActivator.instance.ActivatePlayer();
			GameControllerSecond.TargetManager.ShowAllTargets();
			// The outline pass runs by name after 0.01 seconds, that is after the table has been
			// deactivated.
			Invoke("TurnOffEverything", 0.01f);
			GameControllerSecond.RewiredInput.setPlayerMovementInput();
			BaseTable.SetActive(value: false);
		}

		public void TurnOffEverything()
		{
			// Searches the whole scene for every workbench and chemlab, not only this one.
			WorkbenchEnable[] array = Object.FindObjectsOfType<WorkbenchEnable>();
			ChemlabEnable[] array2 = Object.FindObjectsOfType<ChemlabEnable>();
			for (int i = 0; i < array.Length; i++)
			{
				array[i].DeactivateOutlines();
			}
			for (int j = 0; j < array2.Length; j++)
			{
				array2[j].DeactivateOutlines();
			}
		}

		public void DeactivateOutlines()
		{
			chemlabController.DeactivateOutlines();
		}

		public void ExitTableWithExplosion()
		{
			ExitTable();
			// Pushes the ragdoll 2.5 units backward along the actor's facing.
			MonoSingleton<PlayerRagdollController>.Instance.OnCrashRagdoll(MonoSingleton<PlayerRagdollController>.Instance.Actor.transform.forward * -2.5f);
		}

		public void TriggerTutorialHQ()
		{
			// Unsubscribes itself so the tutorial step is ended at most once, and only while
			// tutorial step 27 is current.
			GetComponent<BuildStepByStep>().OnBuildComplete -= TriggerTutorialHQ;
			if (TutorialController.Instance.currID == 27)
			{
				TutorialController.Instance.QuestEnd();
			}
		}

		private void OnDestroy()
		{
			// GetComponent must find a BuildStepByStep on this object; otherwise this line throws.
			GetComponent<BuildStepByStep>().OnBuildComplete -= TriggerTutorialHQ;
		}

		public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
		{
			// Uses the same conditions as entering the table. The base call always receives true,
			// but the prompt colour uses the caller's value.
			if (!(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) && buildingPiece.State == PieceState.Builded && player.EquippedItem.Get() == null)
			{
				base.OnRaycastStart(player, allowInteraction: true);
				GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
				GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
			}
		}

		public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
		{
			if (!(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active))
			{
				base.OnRaycastUpdate(player, allowInteraction);
				GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
			}
		}

		public override void OnRaycastEnd(PlayerEventHandler player)
		{
			base.OnRaycastEnd(player);
			GameController.Crossair.listOfMessages[0].Toggle(false, false);
			GameController.Crossair.listOfMessages[0].SetText("");
		}
	}
}
