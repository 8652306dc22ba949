/*
 * Handles terrain-spawned quest objects that carry a standalone building piece.
 * QuestEventSystemObject holds back its connection until loading finishes or the game starts, then
 * LateInit links it to its persistent QuestEventSystemObjectNotMono record. On connect, a saved
 * building record is copied onto the piece: its ID, transform, colour, device and container IDs,
 * build state, health and surface wear. After that, IDs are assigned and cables left waiting for
 * that building ID are checked. When the tile is destroyed, the piece first detaches its cables so
 * they can be matched again when the object returns.
 */
using MapMagic.Terrains;
using MapMagic.Terrains.GraphGenerator;
using Evlemex.OccupyMars.Research;
using Evlemex.OccupyMars.SaveLoadSystem;
using System;
using Unity.Collections.LowLevel.Unsafe;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace Evlemex.OccupyMars.QuestEventSystem
{
	public class QuestEventSystemObject : TerrainSpawnedObject
	{
		[SerializeField]
		protected PieceVitalsSelfExisted pieceVitalsSelfExisted;

		protected bool intentionalDestroyed = false;

		/// <summary>
		/// Registers with QuestEventSystemObjectController on first access and caches the record,
		/// the same way as the landmark version.
		/// </summary>
		public QuestEventSystemObjectNotMono QuestEventSystemObjectNotMono
		{
			get
			{
				if( terrainSpawnedObjectNotMono == null )
				{
					terrainSpawnedObjectNotMono = GameControllerSecond.Instance.QuestEventSystemObjectController.AddTerrainSpawnedObject( this );
				}

				if( terrainSpawnedObjectNotMono == null )
					return null;

				return terrainSpawnedObjectNotMono as QuestEventSystemObjectNotMono;
			}
		}

		public PieceVitalsSelfExisted PieceVitalsSelfExisted => pieceVitalsSelfExisted;

		public override void Init()
		{
			base.Init();


			// Queued while a save loads, or before the start-game click unless the record came
			// from a load; otherwise it connects at once.
			if( DataManager.isLoadData && !GameControllerSecond.Instance.QuestEventSystemObjectController.LoadDone )
			{
				GameControllerSecond.Instance.QuestEventSystemObjectController.ObjectsWaitingForLoad.Add( this );
				return;
			}
			if( !GameControllerSecond.Instance.QuestEventSystemObjectController.StartGameClicked && !QuestEventSystemObjectNotMono.CreatedByLoad )
			{
				GameControllerSecond.Instance.QuestEventSystemObjectController.ObjectsWaitingForStartGame.Add( this );
				return;
			}
			LateInit();
		}
		public override void LateInit()
		{
			base.LateInit();

			this.QuestEventSystemObjectNotMono.OnConnectWithTerrainSpawnedObjec( this );
		}

		/// <summary>
		/// Cables are detached before the base handling runs. When intentionalDestroyed is set,
		/// neither step happens.
		/// </summary>
		protected override void OnDestroyTile()
		{
			if( !intentionalDestroyed )
			{
				if( pieceVitalsSelfExisted )
				{
					pieceVitalsSelfExisted.DisconnectCable();
				}
				base.OnDestroyTile();
			}
		}
	}


	public class QuestEventSystemObjectController : TerrainSpawnedObjectController<QuestEventSystemObject, QuestEventSystemObjectNotMono, QuestEventSystemObjectNotMonoES2>
	{
		public QuestEventSystemObjectController()
		{
			// Saves below version 41 are read from the EnviroData key, while saving always uses
			// TerrainObjectData.
			if(DataManager.Instance.SaveFileManager.SaveVersion < 41)
			{
				saveIDForLoad = "EnviroData?tag=QuestEventSystemObjectList";
			}
			else
			{
				saveIDForLoad = "TerrainObjectData?tag=QuestEventSystemObjectList";
			}
			saveID = "TerrainObjectData?tag=QuestEventSystemObjectList";
		}
	}

	[Serializable]
	public class QuestEventSystemObjectNotMono : TerrainSpawnedObjectNotMono
	{
		protected QuestEventSystemObject questEventSystemObject;
		public QuestEventSystemObject QuestEventSystemObject => questEventSystemObject;

		public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
		{
			base.SetParametersFromLoad( fromES2 );

			var questEventSystemObjectNotMonoES2 = fromES2 as QuestEventSystemObjectNotMonoES2;

			// The ID is copied before GetID, so the registration uses the saved value.
			this.ID = questEventSystemObjectNotMonoES2.ID;
			GameControllerSecond.Instance.SaveIDManager.GetID( this );
		}

		public override void UpdateValueOnDestroy()
		{
			if( GameControllerSecond.Instance )
			{
				GameControllerSecond.Instance.QuestEventSystemObjectController.AddToSave( this );
			}
		}

		public override void OnConnectWithTerrainSpawnedObjec( TerrainSpawnedObject terrainSpawnedObject )
		{
			// Only the first object is kept. An object without PieceVitalsSelfExisted gets no
			// restore and no IDs.
			if( questEventSystemObject != null )
				return;

			this.questEventSystemObject = terrainSpawnedObject as QuestEventSystemObject;
			if( !questEventSystemObject.PieceVitalsSelfExisted )
				return;

			// With no saved entry (-1) the piece just gets fresh IDs. A saved entry with no
			// building data is flagged for rewrite and left without assigned IDs.
			if( idInDataToSave != -1 )
			{
				var current = GameControllerSecond.Instance.QuestEventSystemObjectController.DataToSave[idInDataToSave].buildingData;

				if( current == null )
				{
					this.needUpdate = true;
					return;
				}

				var piece = (questEventSystemObject.PieceVitalsSelfExisted.BuildingPiece);
				// The saved ID is set and registered first, so the device, container and cable
				// steps below use it.
				piece.ID = current.dataID;
				GameControllerSecond.Instance.SaveIDManager.GetID( piece );
				// Position is stored in StandardCords form and converted back to a relative
				// position here.
				piece.transform.position = StandardCords.GetRelativePosition( current.position );
				piece.transform.rotation = Quaternion.Euler( current.euler );
				piece.transform.localScale = current.lossyScale;
				piece.buildingColor = current.buildingColor;
				
				var vitals = piece.GetComponent<GenericVitals>();
				if( vitals is PieceVitals )
				{
					( vitals as PieceVitals ).SetDevicesIdByLoad( current );
					( vitals as PieceVitals ).SetContainersDataIdByLoad( current );
				}

				// Pieces built step by step load their own progress; any other piece is set
				// straight to the built state.
				if( piece.TryGetComponent<BuildStepByStep>( out var buildStepByStep ) )
				{
					buildStepByStep.Load();
				}
				else
				{
					piece.SetState( UltimateSurvival.Building.PieceState.Builded, false, false );
				}


				// Health is set without an update, then the crack, damage particle, dirt, ice and
				// smog visuals are redrawn from the saved values.
				vitals.Entity.Health.SetAndDontUpdate( current.hp );
				if( vitals is PieceVitals )
				{
					var pieceSmall = ( vitals as PieceVitals );
					if( pieceSmall.damgeParticle.Length > 0 )
					{
						pieceSmall.manageDamageParticle();
					}

					pieceSmall.manageCrackByHP();
					pieceSmall.DirtLevel = current.dirtLevel;
					pieceSmall.manageDirt( current.dirtLevel );
					pieceSmall.iceLevel = current.iceLevel;
					pieceSmall.manageIce( current.iceLevel );
					pieceSmall.smogLevel = current.smogLevel;
					pieceSmall.manageSmog( current.smogLevel );
				}

				questEventSystemObject.PieceVitalsSelfExisted.AssignID();
				( questEventSystemObject.PieceVitalsSelfExisted.BuildingPiece as BuildingPieceSelfExisted ).AssignID();
				// Runs last, after IDs are assigned, so cables that DisconnectCable filed under
				// this ID can be matched.
				GameControllerSecond.Instance.SaveIDManager.CheckCablesWaintingForBuildingID( piece.ID );
			}
			else
			{
				questEventSystemObject.PieceVitalsSelfExisted.AssignID();
				( questEventSystemObject.PieceVitalsSelfExisted.BuildingPiece as BuildingPieceSelfExisted ).AssignID();
			}
		}
		public override bool HasTerrainSpawnedObjectRefference()
		{
			return questEventSystemObject != null;
		}
	}
}
