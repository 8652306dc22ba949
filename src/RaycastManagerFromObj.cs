using UltimateSurvival;
using UnityEngine;

/// <summary>
/// A raycast manager with an ray origin that can be specified.
/// </summary>
public class RaycastManagerFromObj : RaycastManager {

	public Transform fromObj;

	public override Ray getRay()
	{
		// Only the origin comes from fromObj; the direction still follows the world camera's
		// forward.
		return new Ray(fromObj.position, m_WorldCamera.transform.forward);	
	}

}
