/*
 * Plays a rocket-landing cutscene around a chosen anchor. Init picks the anchor: the first
 * building piece named "MainWorkshop" across all buildings, or the local player if there is none.
 * StartSequence then asks PositionFinder for a free rocket spot and a camera spot near that
 * anchor. It starts a SimpleCutscene camera and drops the lander from above the rocket spot. The
 * lander and the camera anchor object are created once and reused on later runs. When
 * OnCutsceneFinished runs, skip handling is removed, the lander is hidden and DoAfterLanding is
 * invoked.
 */
using System;
using Evlemex.OccupyMars.BuildingRoomSystem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using Utils;
using Vehicle.Rocket;
using Vehicles.Rocket;
using Cinematics.Cutscene;

using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Cinematics.Cutscene
{
	public class CutsceneRocketLanding : MonoBehaviour, ICutscene, ICameraBlend
	{
		public delegate void rocketLandingEvent();

		[Header("Setting variables")]
		public float rocketDistance;

		public float cameraDistance;

		public float cameraSpeed;

		public float rocketRadius;

		public float cameraRadius;

		public float landingDuration;

		/// <summary>
		/// Assigned in Awake, so if several copies wake, the last one to do so is the one stored
		/// here.
		/// </summary>
		public static CutsceneRocketLanding instance;

		public rocketLandingEvent DoAfterLanding;

		private Transform landingPlace;

		private Vector3 posToLand;

		private GameObject cameraPos;

		private Camera cam;

		public RocketLander rocketPrefab;

		private RocketLander currentRocketLander;

		public void Awake()
		{
			instance = this;
		}

		public void Init()
		{
			cam = GameController.WorldCamera;
			// The camera anchor object is created on the first run only; later runs only move it.
			if (cameraPos == null)
			{
				cameraPos = new GameObject();
				cameraPos.name = "CutsceneCameraPosition";
			}
			// OnCutsceneFinished deactivates the lander, so later runs reactivate the existing one
			// instead of instantiating another.
			if (currentRocketLander == null)
			{
				currentRocketLander = UnityEngine.Object.Instantiate(rocketPrefab);
			}
			else
			{
				currentRocketLander.gameObject.SetActive(true);
			}
			bool foundWorkshop = false;
			// Three nested loops end together through the foundWorkshop flag, because a plain
			// break leaves only the innermost loop.
			foreach (UltimateSurvival.Building.BuildingHolder building in MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.allBuildings)
			{
				foreach (BuildingRoom room in building.Rooms)
				{
					for (int i = 0; i < room.Pieces.Count; i++)
					{
						if (room.Pieces[i].BuildingPiece.m_PieceName == "MainWorkshop")
						{
							landingPlace = room.Pieces[i].transform;
							foundWorkshop = true;
							break;
						}
					}
					if (foundWorkshop)
					{
						break;
					}
				}
				if (foundWorkshop)
				{
					break;
				}
			}
			if (!foundWorkshop)
			{
				landingPlace = GameController.LocalPlayer.transform;
			}
			StartSequence();
		}

		public void StartSequence()
		{
			CameraBlend.instance.Init(blendToDark: false, null, Values.UtilsValues.CAMERA_BLEND_DURATION);
			SetPositionToLand();
			// A spot at the world origin counts as not found. The method returns before the camera
			// cutscene and the rocket start, although the camera blend above has already begun.
			if (posToLand == Vector3.zero || cameraPos.transform.position == Vector3.zero)
			{
				UnityEngine.Debug.LogError("CannotFindPlace");
				return;
			}
			StartCutscene();
			ProceedRocketLanding();
		}

		public void SetPositionToLand()
		{
			posToLand = PositionFinder.instance.FindFreeSpot(landingPlace.transform, rocketRadius, rocketDistance, 5f, fixedDistance: false, 0f, LayerMask.GetMask("BuildingPiece"));
			cameraPos.transform.position = PositionFinder.instance.FindFreeSpot(landingPlace.transform, cameraRadius, cameraDistance, 1f, fixedDistance: false, 180f, LayerMask.GetMask("BuildingPiece"));
		}

		public void StartCutscene()
		{
			// Lifts the camera 5 units above the spot found in SetPositionToLand, so this must run
			// after that method.
			cameraPos.transform.position += new Vector3(0f, 5f, 0f);
			// The cutscene lasts 1.4 times the landing. A 10 second landing gives a 14 second
			// cutscene, so the camera stays on after touchdown.
			SimpleCutscene.instance.Init(cam, landingPlace.transform, cameraPos.transform, this, landingDuration * 1.4f, cameraSpeed, 1f, 3f);
			GameControllerSecond.CutscenesDirectors.skipCutscene.Init(SimpleCutscene.instance.StopCutscene);
		}

		public void ProceedRocketLanding()
		{
			Vector3 start = posToLand;
			// The rocket starts 100 units straight above its landing spot and descends over
			// landingDuration.
			start.y += 100f;
			currentRocketLander.Init(start, posToLand, landingDuration);
		}

		/// <summary>
		/// Reached through the ICutscene reference passed to SimpleCutscene.Init above.
		/// </summary>
		public void OnCutsceneFinished()
		{
			GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
			currentRocketLander.gameObject.SetActive(false);
			if (DoAfterLanding != null)
			{
				DoAfterLanding();
			}
		}

		public void OnBlendFinished()
		{
		}
	}
}
