/*
 * Tracks Feeder-tagged objects in a semi-trailer handler's drop zone. On enter and exit it sets
 * the type-level Trailer.isOnDropZone flag, notifies the handler and updates any
 * LightVehicleBucket's drop-zone flag and handler reference. When a Player-tagged collider without
 * a CharacterController leaves, it refreshes the handler only if a RoverPanelController is found
 * under the collider's great-grandparent.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.SemiTrailer
{
	/// <summary>
	/// Represents the main trigger for the semi-trailer handler.
	/// </summary>
	public class SemiTrailerHandlerMainTrigger : MonoBehaviour
	{
		[SerializeField] protected GameObject semiTrailerHandler = default;

		private ISemiTrailerHandler semiTrailerHandlerInterFace = default;

		/// <summary>
		/// This is looked up lazily and cached, in the same way as in the enter/exit trigger.
		/// </summary>
		public ISemiTrailerHandler SemiTrailerHandler
		{
			get
			{
				if (semiTrailerHandlerInterFace == null)
				{
					semiTrailerHandlerInterFace = semiTrailerHandler.GetComponent<ISemiTrailerHandler>();
				}

				return semiTrailerHandlerInterFace;
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.CompareTag("Feeder"))
			{
				Debug.Log("=== ShredderBase.OnTriggerEnter() 2");

				// The flag lives on the Trailer type, not on any instance, so it is shared by
				// every main trigger.
				Trailer.isOnDropZone = true;
				SemiTrailerHandler.OnSomethingEnterMainTrigger();

				LightVehicleBucket lightVehicleBucket = other.GetComponent<LightVehicleBucket>();

				if (lightVehicleBucket != null)
				{
					Debug.Log("=== ShredderBase.OnTriggerEnter() 3");
					lightVehicleBucket.IsOnDropZone = true;
					lightVehicleBucket.SetSemiTrailerHandler(SemiTrailerHandler);
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.CompareTag("Feeder"))
			{
				Debug.Log("=== ShredderBase.OnTriggerExit() 2");
				Trailer.isOnDropZone = false;
				SemiTrailerHandler.OnSomethingExitMainTrigger();

				LightVehicleBucket lightVehicleBucket = other.GetComponent<LightVehicleBucket>();

				if (lightVehicleBucket != null)
				{
					Debug.Log("=== ShredderBase.OnTriggerExit() 3");
					lightVehicleBucket.IsOnDropZone = false;
					lightVehicleBucket.SetSemiTrailerHandler(SemiTrailerHandler);
				}
			}

			if (other.CompareTag("Player"))
			{
				if (!other.GetComponent<CharacterController>())
				{
					// Each parent level is checked before it is used, so shallow hierarchies are
					// skipped instead of throwing.
					if (other.transform.parent != null && other.transform.parent.parent && other.transform.parent.parent.parent != null &&
						other.transform.parent.parent.parent.GetComponentInChildren<RoverPanelController>())
					{
						SemiTrailerHandler.InvokeRefresh();
					}
				}
			}
		}
	}
}
