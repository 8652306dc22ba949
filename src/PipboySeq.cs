/*
 * Drives a pipboy animation rig from inspector flags. Each frame it can copy a reference camera's
 * pose, pushes the pipboy flag to the animator and shows a pulse reading taken from an image's red
 * channel. Each flip of either of two toggle flags steps a follow speed or swaps two canvas
 * distances.
 */
using UnityEngine;
using UnityEngine.UI;

public class PipboySeq : MonoBehaviour
{
	public void Awake()
	{
		// Layers 1 to 3 start fully off, so only the base layer poses the rig until their weights
		// are raised.
		this.animator.SetLayerWeight(1, 0f);
		this.animator.SetLayerWeight(2, 0f);
		this.animator.SetLayerWeight(3, 0f);
	}

	private void Update()
	{
		if (this.followOldCamera)
		{
			this.cameraObj.transform.position = this.oldCameraObj.position;
			this.cameraObj.transform.rotation = this.oldCameraObj.rotation;
		}
		this.animator.SetBool("pipboy", this.pipboy);
		if (this.swapPipboy && this.pipboy)
		{
			this.cameraObj.transform.parent = this.actorObj.transform;
			this.swapPipboy = true;
		}
		// A red value of 0.724 gives 72, because the cast truncates.
		this.pulseText.text = ((int)(this.pulseImage.color.r * 100f)).ToString();
		// This acts on each change of toogleSpeed, not on its value. Speed cycles 0.1, 0.73, 1,
		// and any other speed is left unchanged.
		if (this.toogleSpeed != this.toogledSpeed)
		{
			this.toogledSpeed = this.toogleSpeed;
			if (Mathf.Approximately(this.followSmooth.speed, 0.1f))
			{
				this.followSmooth.speed = 0.73f;
			}
			else if (Mathf.Approximately(this.followSmooth.speed, 0.73f))
			{
				this.followSmooth.speed = 1f;
			}
			else if (Mathf.Approximately(this.followSmooth.speed, 1f))
			{
				this.followSmooth.speed = 0.1f;
			}
		}
		if (this.toogleFar != this.toogledFar)
		{
			// canvas2 always sits 0.005 nearer than canvas, in either state.
			if (Mathf.Approximately(this.canvas.planeDistance, 0.135f))
			{
				this.canvas.planeDistance = 0.16f;
				this.canvas2.planeDistance = 0.155f;
			}
			else
			{
				this.canvas.planeDistance = 0.135f;
				this.canvas2.planeDistance = 0.13f;
			}
			this.toogledFar = this.toogleFar;
		}
	}

	public bool pipboy;

	public Animator animator;

	public int pulse;

	public bool test;

	public Image pulseImage;

	public GameObject cameraObj;

	public GameObject headObj;

	public GameObject actorObj;

	public GameObject randomObj;

	public Text pulseText;

	public bool swapPublic;

	private bool swapPipboy;

	public bool toogleSpeed;

	public bool toogleFar;

	public Canvas canvas;

	public Canvas canvas2;

	public FollowSmooth followSmooth;

	public Transform oldCameraObj;

	private bool toogledSpeed = true;

	private bool toogledFar = true;

	public bool followOldCamera = true;
}
