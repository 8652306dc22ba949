/*
 * Casts a short forward ray each physics step to report whether a tool touches something, exposing
 * isDetect and the hit point and normal. These are zeroed on a miss or when the component is
 * disabled. In first-person view with toolRayFPP set, the ray follows that transform and can fall
 * back to the shared raycast manager's hit; otherwise it starts here along the local player's
 * forward.
 */
using UnityEngine;
using UltimateSurvival;

public class ToolRay : MonoBehaviour
{
	public float distance = 0.5f;
	public bool isDetect;
	public RaycastHit hit;
	public Vector3 collisionPoint;
	public Vector3 collisionNormal;
	public Vector3 startRay;
	PlayerEventHandler eventHnadler;
	public float backDistance;

	//FPP - если уже сделал FPP tool перетони его, иначе добавь визуально в FPP
	public Transform toolRayFPP;

	void Start()
	{
		eventHnadler = GameController.LocalPlayer.GetComponent<PlayerEventHandler>();
	}
	void OnDisable()
	{
		isDetect = false;
		collisionNormal = collisionPoint = Vector3.zero;
	}

	void FixedUpdate()
	{
		//FPP
		if(toolRayFPP && GameController.LocalPlayer.GetComponent<CameraTypeToggler>().cameraType == CameraTypeToggler.CameraType.FPP)
		{
			startRay = new Vector3(toolRayFPP.position.x,toolRayFPP.position.y,toolRayFPP.position.z);
			// The start is pulled back by backDistance, so the ray reaches distance minus
			// backDistance past the tool; for example, 0.5 and 0.1 give 0.4.
			startRay -= toolRayFPP.transform.TransformDirection(Vector3.forward) * backDistance;
			RaycastHit closestHit = UltimateSurvivalMod.GameControllerSecond.Instance.RaycastManager.hitInfo;
			if (Physics.Raycast(startRay,toolRayFPP.transform.TransformDirection(Vector3.forward), out hit, distance,UltimateSurvivalMod.GameControllerSecond.Instance.RaycastManager.LayerMask,QueryTriggerInteraction.Ignore) || closestHit.collider != null && (closestHit.distance < distance))
            {
				// If this ray missed, hit has no collider, so the manager's hit, already known to
				// be closer than distance, is reported instead.
				if (!hit.collider) hit = closestHit;
                
				isDetect = true;
				collisionPoint = hit.point;
				collisionNormal = hit.normal;
			}
			else
			{
				isDetect = false;
				collisionNormal = collisionPoint = Vector3.zero;
			}
		}
		else
			{
			// Outside first-person view, or without toolRayFPP, only this ray counts and no
			// manager hit is used.
			startRay = new Vector3(transform.position.x, transform.position.y, transform.position.z);
			startRay -= GameController.LocalPlayer.transform.TransformDirection(Vector3.forward) * backDistance;
			if (Physics.Raycast(startRay, GameController.LocalPlayer.transform.TransformDirection(Vector3.forward), out hit, distance, UltimateSurvivalMod.GameControllerSecond.Instance.RaycastManager.LayerMask, QueryTriggerInteraction.Ignore))
			{
				isDetect = true;
				collisionPoint = hit.point;
				collisionNormal = hit.normal;
			}
			else
			{
				isDetect = false;
				collisionNormal = collisionPoint = Vector3.zero;
			}
		}
	}
		}
