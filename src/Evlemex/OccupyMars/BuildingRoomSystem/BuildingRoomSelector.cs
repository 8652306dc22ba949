/*
 * A scene singleton that owns one instance of each room-system handler and exposes them through
 * read-only properties, so other code reaches them through
 * MonoSingleton<BuildingRoomSelector>.Instance. The handlers are plain objects created along with
 * the component. Awake subscribes the save handler's OnSave to DataManager.OnSaveData and
 * OnDestroy removes it, so the subscription lasts exactly as long as this component.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingRoomSelector : MonoSingleton<BuildingRoomSelector>
	{
		/// <summary>
		/// Merge appends the other list's items without removing duplicates and leaves the other
		/// list unchanged.
		/// </summary>
		public class RoomList<T>
		{
			public List<T> list = new List<T>();

			public void Merge(RoomList<T> toMerge)
			{
				list.AddRange(toMerge.list);
			}

			public void Clear()
			{
				list.Clear();
			}
		}

		private BuildingRoomDestroyHandler buildingRoomDestroyHandler = new BuildingRoomDestroyHandler();

		private BuildingRoomSearchingHandler buildingRoomSearchingHandler = new BuildingRoomSearchingHandler();

		private BuildingRoomFactory buildingRoomFactory = new BuildingRoomFactory();

		private BuildingRoomInsideStateHandler buildingRoomInsideStateHandler = new BuildingRoomInsideStateHandler();

		private BuildingRoomConnectingHandler buildingRoomConnectingHandler = new BuildingRoomConnectingHandler();

		private BuildingRoomSaveLoadHandler buildingRoomSaveLoadHandler = new BuildingRoomSaveLoadHandler();

		private ActualRoomController actualRoomController = new ActualRoomController();

		public BuildingRoomDestroyHandler BuildingRoomDestroyHandler
		{
			get
			{
				return buildingRoomDestroyHandler;
			}
		}

		public BuildingRoomSearchingHandler BuildingRoomSearchingHandler
		{
			get
			{
				return buildingRoomSearchingHandler;
			}
		}

		public BuildingRoomFactory BuildingRoomFactory
		{
			get
			{
				return buildingRoomFactory;
			}
		}

		public BuildingRoomInsideStateHandler BuildingRoomInsideStateHandler
		{
			get
			{
				return buildingRoomInsideStateHandler;
			}
		}

		public BuildingRoomConnectingHandler BuildingRoomConnectingHandler
		{
			get
			{
				return buildingRoomConnectingHandler;
			}
		}

		public BuildingRoomSaveLoadHandler BuildingRoomSaveLoadHandler
		{
			get
			{
				return buildingRoomSaveLoadHandler;
			}
		}

		public ActualRoomController ActualRoomController
		{
			get
			{
				return actualRoomController;
			}
		}

		private void Awake()
		{
			DataManager.OnSaveData += BuildingRoomSaveLoadHandler.OnSave;
		}

		private void OnDestroy()
		{
			DataManager.OnSaveData -= BuildingRoomSaveLoadHandler.OnSave;
		}
	}
}
