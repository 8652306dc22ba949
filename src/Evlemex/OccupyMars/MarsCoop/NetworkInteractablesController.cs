/*
 * Keeps the use of interactables in step across clients over Mirror networking. Initialize wraps
 * each InteractableObject found under the given object, including inactive ones, and uses its
 * array index as its network id. A local start or end of interaction raises the wrapper's
 * callbacks, which send a command to the server; the server relays it by RPC to every client.
 * Other clients then lock or unlock the matching interactable. Ids only match if every client
 * finds the same interactables in the same order.
 */
using System;
using Mirror;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.MarsCoop.Synchronization;

namespace Evlemex.OccupyMars.MarsCoop
{
	public class NetworkInteractablesController : NetworkBehaviour
	{
		/// <summary>
		/// Ties one InteractableObject to its id and tracks whether it is in use; the constructor
		/// subscribes to the object's events and DeInitialize removes those handlers.
		/// </summary>
		private class NetworkInteractableObject
		{
			public InteractableObject InteractableObject;
			public int Id;

			/// <summary>
			/// Marks that this client began the interaction, so the RPC handler leaves its own
			/// object unlocked.
			/// </summary>
			public bool IsUsedLocally;
			public bool IsUsed;

			public Action<NetworkInteractableObject> OnInteractStart;
			public Action<NetworkInteractableObject> OnInteractEnd;

			public void DeInitialize()
			{
				InteractableObject.OnInteractEvent -= onInteractStart;
				InteractableObject.OnInteractEndEvent -= onInteractEnd;
			}

			private void onInteractStart()
			{
				//if started from OnInteractEvent.invoke, we need to set interactable as being used, otherwise the first RPC from server will collide
				IsUsedLocally = true;
				IsUsed = true;
				OnInteractStart?.Invoke(this);
			}

			private void onInteractEnd()
			{
				OnInteractEnd?.Invoke(this);
			}

			public NetworkInteractableObject(InteractableObject interactableObject, int id)
			{
				InteractableObject = interactableObject;
				Id = id;
				interactableObject.OnInteractEvent += onInteractStart;
				interactableObject.OnInteractEndEvent += onInteractEnd;
			}
		}

		public bool Initialized { get; private set; }

		private NetworkInteractableObject[] networkInteractableObjects;

		public void Initialize(GameObject localGameObject)
		{
			InteractableObject[] gameInteractables = localGameObject.GetComponentsInChildren<InteractableObject>(true);
			networkInteractableObjects = new NetworkInteractableObject[gameInteractables.Length];
			for (int i = 0; i < gameInteractables.Length; i++)
			{
				// The array index doubles as the id that travels over the network.
				networkInteractableObjects[i] = new NetworkInteractableObject(gameInteractables[i], i);
				networkInteractableObjects[i].OnInteractStart += onInteractStart;
				networkInteractableObjects[i].OnInteractEnd += onInteractStop;
			}
			Initialized = true;
		}

		private void onInteractStart(NetworkInteractableObject networkInteractableObject)
		{
			MarsCoopLog.Log(this, "Interact start", MarsCoopLog.LogColor.Cyan);
			CmdUpdateUsedInteractable(true, networkInteractableObject.Id);
		}

		private void onInteractStop(NetworkInteractableObject networkInteractableObject)
		{
			MarsCoopLog.Log(this, "Interact stop", MarsCoopLog.LogColor.Cyan);
			CmdUpdateUsedInteractable(false, networkInteractableObject.Id);
		}

		/// <summary>
		/// requiresAuthority = false lets any client call this on the shared object, not only its
		/// owner. Negative ids are dropped here and ids past the array end are dropped on the
		/// clients.
		/// </summary>
		[Command(requiresAuthority = false)]
		private void CmdUpdateUsedInteractable(bool isUsed, int id)
		{
			if (id < 0)
				return;
			RpcUpdateUsedInteractable(isUsed, id);
		}

		[ClientRpc]
		private void RpcUpdateUsedInteractable(bool isUsed, int id)
		{
			if (networkInteractableObjects == null || id < 0 || id >= networkInteractableObjects.Length)
				return;

			// The starting client also receives its own start message; it is ignored so the user's
			// object is not locked against them, and only the end message clears both flags.
			if (networkInteractableObjects[id].IsUsedLocally)
			{
				if (!isUsed)
				{
					networkInteractableObjects[id].IsUsedLocally = false;
					networkInteractableObjects[id].IsUsed = false;
				}
				return;
			}
			
			// Example: client A starts id 3, so A keeps its flags while client B sets IsUsed and
			// locks object 3; the end message unlocks it on B.
			networkInteractableObjects[id].IsUsed = isUsed;
			if (isUsed)
				networkInteractableObjects[id].InteractableObject.LockInteractions();
			else
				networkInteractableObjects[id].InteractableObject.UnlockInteractions();
		}
		
		private void OnDestroy()
		{
			foreach (var interactableObject in networkInteractableObjects)
			{
				interactableObject.OnInteractStart -= onInteractStart;
				interactableObject.OnInteractEnd -= onInteractStop;
				interactableObject.DeInitialize();
			}
		}
	}
}
