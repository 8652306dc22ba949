/*
 * Marks the entry or exit side of a semi-trailer handler. When a Player-tagged collider without a
 * CharacterController enters, it rebinds the rover panel and sets the handler's enter/exit flags.
 * For exit triggers it then checks the vehicle's heading against this trigger's yaw and shows a
 * wrong-way error. Leaving clears the matching flags, refreshes the handler and resets the rover
 * bit outside transport mode. A Feeder-tagged collider entering only sets HasRoverKeeper.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.SemiTrailer
{
	/// <summary>
	/// Represents a trigger for entering or exiting the semi-trailer handler.
	/// </summary>
	public class SemiTrailerHandlerEnterExitTrigger : MonoBehaviour
	{
		public enum Direction
		{
			ENTER,
			EXIT,
			ANY
		}

		[SerializeField] protected Direction direction = default;
		[SerializeField] protected GameObject semiTrailerHandler = default;

		private ISemiTrailerHandler semiTrailerHandlerInterFace = default;

		/// <summary>
		/// This is looked up lazily on first use and cached.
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

		private void Awake()
		{
			SetPanel();
		}

		/// <summary>
		/// This is called in Awake and again on each qualifying entry, so the handler always gets
		/// the panel current at that moment.
		/// </summary>
		protected void SetPanel()
		{
			RoverPanelController roverPanel = CrainManipulation.Instance.RPC;
			SemiTrailerHandler.SetRoverPanel(roverPanel);
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.CompareTag("Player"))
			{
				// While the handler reports StayInBlockDropingTrigger, a rover entry only triggers
				// a refresh and changes no flags.
				if (SemiTrailerHandler.StayInBlockDropingTrigger)
				{
					if (!other.GetComponent<CharacterController>())
					{
						SemiTrailerHandler.InvokeRefresh();
					}

					return;
				}

				if (!other.GetComponent<CharacterController>())
				{
					SetPanel();

					// If either flag is already set, no further change is made.
					if (SemiTrailerHandler.StayInEnterCollider || SemiTrailerHandler.StayInExitCollider)
					{
						return;
					}

					if (!SemiTrailerHandler.RoverPanel.transprtModeActived)
					{
						SemiTrailerHandler.RoverPanel._ChangeRoverBit.SetProperEnd();
					}

					if (direction == Direction.ENTER)
					{
						SemiTrailerHandler.StayInEnterCollider = true;
					}
					else if (direction == Direction.EXIT)
					{
						// The flag is set before the heading check, so it stays true even when a
						// wrong-way error is shown.
						SemiTrailerHandler.StayInExitCollider = true;
						// The vehicle's yaw is shifted by 90 and wrapped into 0 to 360, so 300
						// becomes 30.
						float angle = other.transform.eulerAngles.y;
						angle += 90;
						if (angle >= 360)
						{
							angle -= 360;
						}

						// For yaw 50 here, only angles 150 to 310 pass. For yaw 300, angles above
						// 200 or below 40 fail. Otherwise, for yaw 180, an angle of 120 fails
						// because the gap is 60, which is below 100.
						if (transform.eulerAngles.y < 100)
						{
							if (angle < 100 + transform.eulerAngles.y || angle > 260 + transform.eulerAngles.y)
							{
								SemiTrailerHandler.RoverPanel.ShowErrorPanel(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.wrongWay);
								return;
							}
						}
						else if (transform.eulerAngles.y > 260)
						{
							if (angle > transform.eulerAngles.y - 100 || angle < 100 - (360 - transform.eulerAngles.y))
							{
								SemiTrailerHandler.RoverPanel.ShowErrorPanel(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.wrongWay);
								return;
							}
						}
						else
						{
							if (Mathf.Abs(transform.eulerAngles.y - angle) < 100)
							{
								SemiTrailerHandler.RoverPanel.ShowErrorPanel(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.wrongWay);
								return;
							}
						}
					}
					else
					{
						// For ANY, both flags are set and no heading check is done.
						SemiTrailerHandler.StayInEnterCollider = true;
						SemiTrailerHandler.StayInExitCollider = true;
						return;
					}
				}
			}
			else if(other.CompareTag("Feeder"))
			{
                SemiTrailerHandler.HasRoverKeeper = true;
            }
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.CompareTag("Player"))
			{
				if (!other.GetComponent<CharacterController>())
				{
					if (direction == Direction.ENTER)
					{
						SemiTrailerHandler.StayInEnterCollider = false;
					}
					else if (direction == Direction.EXIT)
					{
						SemiTrailerHandler.StayInExitCollider = false;
					}
					else
					{
						SemiTrailerHandler.StayInEnterCollider = false;
						SemiTrailerHandler.StayInExitCollider = false;
					}

					// The refresh runs after the flags are cleared, so the handler sees the rover
					// as gone.
					SemiTrailerHandler.InvokeRefresh();

					if (SemiTrailerHandler.RoverPanel != null && !SemiTrailerHandler.RoverPanel.transprtModeActived)
					{
						SemiTrailerHandler.RoverPanel._ChangeRoverBit.SetProperEnd();
					}
				}
			}
		}
	}
}
