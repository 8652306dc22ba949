/*
 * Joins a completed building to the remote-range network. When construction finishes, it registers
 * with RemoteRangeController. On a fresh build it searches for neighbours and announces itself to
 * them. On a loaded game it skips that search, and Load later rebuilds the neighbour list from IDs
 * saved under its own ES2 key. The range sprite is scaled from range in Awake and recoloured
 * whenever the power device's gain value changes. The building is removed from the controller on
 * death and on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using UltimateSurvival.Building;
using UltimateSurvival.PowerDevices;

namespace Evlemex.OccupyMars.RemoteControlling
{
	public class RemoteRangeBuilding : MonoBehaviour, IRemoteRange
	{
		/// <summary>
		/// The sprite scale is this factor times range, so a range of 30 gives a local scale of
		/// 10.25 on X and Y.
		/// </summary>
		private static readonly float RANGE_STATUS_IMAGE_SIZE_FACTOR = 0.34166667f;

		public Transform Transform
		{
			get
			{
				return transform;
			}
		}

		/// <summary>
		/// Range of controlling objects in world scale.
		/// </summary>
		public float Range
		{
			get
			{
				return range;
			}
		}

		/// <summary>
		/// Set once in Awake to range squared, so a range of 30 gives 900.
		/// </summary>
		public float RangeSqr
		{
			get
			{
				return rangeSqr;
			}
		}

		public List<IRemoteRange> Neighbors
		{
			get
			{
				return neighbors;
			}
		}

		/// <summary>
		/// This class only stores this flag and never reads or resets it.
		/// </summary>
		public bool BFSChecked
		{
			get
			{
				return bFSChecked;
			}
			set
			{
				bFSChecked = value;
			}
		}

		public int ID
		{
			get
			{
				// This is the same ID that keys this building's save entry and that Load resolves
				// for neighbours.
				return pieceVitals.BuildingPiece.ID;
			}
		}

		[SerializeField] private BuildStepByStep buildStepByStep = default;
		[SerializeField] private PieceVitals pieceVitals = default;
		[SerializeField] private SpriteRenderer rangeImage = default;
		[SerializeField] private GameObject rangeImageParentToHide = default;

		[SerializeField] private float range = default;
		private float rangeSqr = default;

		/// <summary>
		/// Filled by SearchNeighbours for new builds, or by Load from saved IDs.
		/// </summary>
		[SerializeField] private List<IRemoteRange> neighbors = new List<IRemoteRange>();

		[SerializeField] private Color energyColor = default;
		[SerializeField] private Color noEnergyColor = default;

		private bool bFSChecked = false;

		[ContextMenu("ShowNeightbours")]
		public void show()
		{
			Debug.Log("ShowNeightbours");
			foreach (IRemoteRange o in neighbors)
			{
				Debug.Log(o.ID);
			}
			Debug.Log("ShowNeightboursEND");
		}

		/// <summary>
		///Is Remote Range Building has enough energy to work
		/// <returns>bool status of energy</returns>
		/// </summary>
		public bool CheckConditions()
		{
			// This just reports the power device's isEnoughValue, which is the same test
			// OnEnergyChange uses for the sprite colour.
			if (pieceVitals.powerDevice.isEnoughValue())
			{
				return true;
            }
			else
			{
				return false;
			}
		}

		private void Awake()
		{
			// Runs before construction completes, so the sprite already has the right size while
			// the building is being built.
			rangeSqr = Mathf.Pow(range, 2);
			SetRangeStatusImageSize();

			// OnBuildComplete removes this handler on its first call, so the registration below
			// runs once per building.
			buildStepByStep.OnBuildComplete += OnBuildComplete; //this listens when the building is completed
		}
		
		//when the building has been built completely
		private void OnBuildComplete()
		{
			buildStepByStep.OnBuildComplete -= OnBuildComplete;

			GameControllerSecond.Instance.RemoteRangeController.AddRemoteRangeObject(this);

			// While save data is loading, the neighbour search is skipped; Load fills neighbors
			// from the saved IDs instead.
			if (!DataManager.isLoadData)
			{
				GameControllerSecond.Instance.RemoteRangeController.SearchNeighbours(this, ref neighbors, false);
				GameControllerSecond.Instance.RemoteRangeController.AddRemoteControllerObjectToNeightbours(this);
			}

			// These are subscribed only after the build completes, so an unfinished building
			// neither saves nor restores neighbours here.
			DataManager.OnLoadDataAfterBuildings += Load;
			DataManager.OnSaveData += Save;
			pieceVitals.GetComponent<EntityEventHandler>().Death.AddListener(DoOnDeath);

			pieceVitals.powerDevice.valueGainedPer10Min.AddChangeListener(OnEnergyChange);
			// Called once now to set the initial colour before any change event fires.
			OnEnergyChange();
		}

		private void Load()
		{
			// This uses the ES2 path-with-tag form, so building ID 42 reads
			// "BuildingSpecificData?tag=42RRB".
			if (ES2.Exists("BuildingSpecificData?tag=" + pieceVitals.BuildingPiece.ID.ToString() + "RRB"))
			{
				RemoteRangeBuildingES2 remoteRangeBuildingES2 = ES2.Load<RemoteRangeBuildingES2>("BuildingSpecificData?tag=" + pieceVitals.BuildingPiece.ID.ToString() + "RRB");

				// Each ID is resolved on its own. IDs that resolve to no piece are skipped, and an
				// exception for one ID is logged without stopping the loop.
				for (int i = 0; i < remoteRangeBuildingES2.neighborsID.Length; i++)
				{
					try
					{
						BuildingPiece buildingPiece = GameControllerSecond.Instance.SaveIDManager.TryGetBuildingOfID(remoteRangeBuildingES2.neighborsID[i]);
						if (buildingPiece)
						{
							neighbors.Add(buildingPiece.RemoteRangeBuilding);
						}
					}
					catch (System.Exception ex)
					{
						Debug.LogError("Exception caught: " + ex.Message);
						Debug.LogError("Stack Trace: " + ex.StackTrace);
					}
				}
			}
		}

		private void Save()
		{
			try
			{
				// Failures are logged and not rethrown, so one building's error does not stop the
				// save for the others.
				ES2.Save(new RemoteRangeBuildingES2(this), "BuildingSpecificData?tag=" + pieceVitals.BuildingPiece.ID.ToString() + "RRB");
			}
			catch (System.Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}

		private void DoOnDeath()
		{
			// OnDestroy also calls RemoveRemoteRangeObject, unless the scene is unloading.
			GameControllerSecond.Instance.RemoteRangeController.RemoveRemoteRangeObject(this);
		}

		private void OnEnergyChange()
		{
			if (pieceVitals.powerDevice.isEnoughValue())
			{
				rangeImage.color = energyColor;
			}
			else
			{
				rangeImage.color = noEnergyColor;
			}
		}

		private void SetRangeStatusImageSize()
		{
			float size = RANGE_STATUS_IMAGE_SIZE_FACTOR * range;
			rangeImage.transform.localScale = new Vector3(size, size, 1);
		}

		private void OnDestroy()
		{
			DataManager.OnLoadDataAfterBuildings -= Load;
			DataManager.OnSaveData -= Save;
			// During scene unload, the controller is left alone.
			if (!DataManager.Instance.DuringSceneUnloading)
			{
				GameControllerSecond.Instance.RemoteRangeController.RemoveRemoteRangeObject(this);
			}
		}

		/// <summary>
		/// Hide the status image that represent the range.
		/// </summary>
		public void HideRangeSprite()
		{
			if (rangeImageParentToHide)
			{
				rangeImageParentToHide.SetActive(false);
			}
		}

		/// <summary>
		/// Show the status image that represent the range.
		/// </summary>
		public void ShowRangeSprite()
		{
			if (rangeImageParentToHide)
			{
				rangeImageParentToHide.SetActive(true);
			}
		}

		/// <summary>
		/// Toggle visibility the status image that represent the range.
		/// </summary>
		public void ToggleVisabilityMapRangeSprite(bool value)
		{
			// Unlike Hide/ShowRangeSprite, this acts on the sprite's own GameObject rather than
			// rangeImageParentToHide.
			rangeImage.gameObject.SetActive(value);
		}
	}
}
