/*
 * Moves a phial between the player's hand and this stand in two blended legs that pass through
 * phialCheckpoint, and tracks whether the spot is occupied. UseSpot and TakeItemFromSpot start the
 * first leg and set proceedMove. Update then steps posBlend each frame, and OnBlendFinished
 * advances phialMovement to start the second leg or to settle the phial. Init must run before
 * either entry point because it creates the blender and hands it this spot.
 */
using System.Collections.Generic;
using Den.Tools;
using UnityEngine;
using static WBench.WorkbenchEnums;

namespace WBench
{
	public class HolderSpot : BaseSpot, Utils.IMKBlend
	{
		/// <summary>
		/// Gets OnSpotTaken when a phial is placed and OnSpotReleased only once that phial has
		/// travelled back to the hand; null means no one is notified.
		/// </summary>
		public IHolder listener;
		/// <summary>
		/// Both directions of travel pass through this point before reaching the stand or the hand.
		/// </summary>
		[SerializeField] private Transform phialCheckpoint;
		public Transform PhialCheckpoint { get { return phialCheckpoint; } }
		
		/// <summary>
		/// Particular phials that can be throwned on the given stand.
		/// </summary>
		[SerializeField] private List<ChemlabEnums.TypeOfSubstance> dedicatedSubstances;
		public List<ChemlabEnums.TypeOfSubstance> DedicatedSubstances { get { return dedicatedSubstances; } }
		
		public GameObject shadow;
		/// <summary>
		/// Length of each first leg; second legs use half of it, so with 0.75 a full trip takes
		/// 0.75 + 0.375 = 1.125 seconds.
		/// </summary>
		private float duration = 0.75f;
		
		public ChemlabEnums.PhialMovementStage phialMovement;
		public PhialChemlab currentPhial;
		
		private Utils.MKPositionBlender posBlend;
		public PhialHolder holderController;

		public cakeslice.Outline currentOutline;
		public ChemlabTable controller;
		
		// Whether can start moving.
		private bool proceedMove;

		
		/// <summary>
		/// Shadow is the first child when one exists; with no children the inspector value stays in
		/// place.
		/// </summary>
		public void Init(PhialHolder controller)
		{
			posBlend = new Utils.MKPositionBlender();
			posBlend.Init(this);
			
			holderController = controller;
			isAnimated = true;

			phialMovement = ChemlabEnums.PhialMovementStage.Idle;
			currentOutline = GetComponentInParent<cakeslice.Outline>();

			if (transform.childCount > 0)
			{
				Transform childShadow = transform.GetChild(0);
				shadow = childShadow.gameObject;
			}
		}

		/// <summary>
		/// Place dedicated phial from the hand on the given spot.
		/// </summary>
		public override void UseSpot(BaseInteractableWorkbench item)
		{
			// Set checks for this spot logic.
			isOccupied = true;
			// The item must be a PhialInteractableChemlab, since its CurrentPhial is read straight
			// away.
			currentPhial = (item as PhialInteractableChemlab).CurrentPhial;
			currentPhial.MakeInteractable(false);
			// Set before the blend starts so Update begins stepping it on the next frame.
			proceedMove = true;
			phialMovement = ChemlabEnums.PhialMovementStage.FromHandToCheckpoint;
			
			// Start bending phial to its place at the holder.
			posBlend.InitializeProcess(
				currentPhial.transform.position, 
				phialCheckpoint.position, 
				currentPhial.transform.rotation, 
				phialCheckpoint.transform.rotation,
				duration,
				currentPhial.transform
				);
			// Back-reference so the phial knows which holder it sits on.
			currentPhial.spotHolder = this;

			if (listener != null) 
			{
				listener.OnSpotTaken(this);
			}
			
			(item.controller as ChemlabTable).ManageHolders(null);
		}

		/// <summary>
		/// Make phial move.
		/// </summary>
		void Update()
		{
			// While proceedMove is false the blender is not stepped, so a phial left idle stays
			// where it is.
			if (proceedMove)
			{
				posBlend.RotateAndMoveSinerp();
				posBlend.CalculateTimeProgress();
			}
		}

		public override void RestoreSpot()
		{
			holderController.RestoreSpot(this);
			isOccupied = false;
			currentPhial = null;
		}
		
		/// <summary>
		/// To move phial from the holder to the player.
		/// </summary>
		public override void TakeItemFromSpot()
		{
			// The outbound leg starts from the spot's rotation rather than the phial's own, since
			// a settled phial is parented to the spot.
			currentPhial.MakeInteractable(false);
			phialMovement = ChemlabEnums.PhialMovementStage.FromFinalToCheckpoint;
			posBlend.InitializeProcess(
				currentPhial.transform.position, 
				phialCheckpoint.position, 
				transform.rotation, 
				phialCheckpoint.transform.rotation,
				duration,
				currentPhial.transform
			);
			proceedMove = true;
		}
		
		/// <summary>
		/// Shows or hides the shadow and opens or closes the holder's interaction; either part is
		/// skipped when it is null.
		/// </summary>
		public void MakeSpotInteractable(bool value)
		{
			if (shadow != null)
			{
				shadow.SetActive(value);
			}

			if (holderController != null)
			{
				holderController.interactable.canInteract = value;
			}
		}
		
		/// <summary>
		/// Here are all stages of phial movement.
		/// </summary>
		public void OnBlendFinished()
		{
			// Finish callbacks that arrive with no move in progress are ignored.
			if (!proceedMove)
			{
				return;
			}
			
			switch (phialMovement)
			{
				// The phial reached the checkpoint from the hand, so the shorter leg down onto the
				// stand starts next.
				case ChemlabEnums.PhialMovementStage.FromHandToCheckpoint:
				{
					currentPhial.MakeInteractable(false);
					posBlend.InitializeProcess(
						phialCheckpoint.position,
						transform.position, 
						phialCheckpoint.transform.rotation, 
						transform.rotation,
						duration / 2, 
						currentPhial.transform
						);
					phialMovement = ChemlabEnums.PhialMovementStage.FromCheckpointToFinal;
					break;
				}

				// Arrival on the stand ends the move and makes the phial interactable again.
				case ChemlabEnums.PhialMovementStage.FromCheckpointToFinal:
				{
					currentPhial.MakeInteractable(true);
					proceedMove = false;
					phialMovement = ChemlabEnums.PhialMovementStage.Idle;
					currentPhial.transform.parent = transform; // To make phial follow the shade position.
					break;
				}
				// The phial is unparented back to baseParent before heading toward
				// desiredPosition, so it no longer follows the stand.
				case ChemlabEnums.PhialMovementStage.FromFinalToCheckpoint:
				{
					currentPhial.MakeInteractable(false);
					currentPhial.interactable.OnRaycastExit();
					currentPhial.transform.parent = currentPhial.baseParent;
					posBlend.InitializeProcess(
						phialCheckpoint.position,
						currentPhial.desiredPosition, 
						phialCheckpoint.transform.rotation, 
						transform.rotation,
						duration / 2, 
						currentPhial.transform
					);
					phialMovement = ChemlabEnums.PhialMovementStage.FromCheckpointToHand;
					break;
				}

				// The phial is back at the hand. OnTakenFromStand must run before RestoreSpot,
				// because RestoreSpot sets currentPhial to null.
				case ChemlabEnums.PhialMovementStage.FromCheckpointToHand:
				{
					if (listener != null)
					{
						listener.OnSpotReleased(this);
					}

					phialMovement = ChemlabEnums.PhialMovementStage.Idle;
					controller.grabController.status = ChemlabEnums.GrabReadinessStatus.Free;
					isOccupied = false;
					currentPhial.MakeInteractable(true);
					currentPhial.OnTakenFromStand();
					RestoreSpot();
					proceedMove = false;
					break;
				}
			}
		}
	}
}
