/*
 * Every refreshTime seconds, snaps this object to the local player's position. It then places
 * constHeightObj at the same x and z but at the fixed height contsHeight.
 */
using UnityEngine;
using UltimateSurvival;

public class KeepPosition : MonoBehaviour {
	public Transform targetPos;


	public float refreshTime;

	public Transform constHeightObj;
	public float contsHeight;	

	void Start () {

		targetPos = GameController.LocalPlayer.transform;
		// InvokeRepeating first calls Keep after refreshTime seconds, not on the first frame.
		InvokeRepeating("Keep", refreshTime, refreshTime);
	}
	
	void Keep()
    {
		transform.position = targetPos.position;

		constHeightObj.position = new Vector3(transform.position.x, contsHeight, transform.position.z);
	}
}
