/*
 * Rotates a transform between two serialized angles over time and reports each finished opening or
 * closing to an ISimpleDoor listener. ManageCaseState starts a run, and Update then advances it
 * each frame. Passing false takes the opening branch and passing true takes the closing branch.
 * When progress reaches 1, isOpen flips and the listener is called, so Init must have set it by
 * then.
 */
using System;
using UnityEngine;

public class SimpleDoorOpener : MonoBehaviour
{
	public void Init(ISimpleDoor listener)
	{
		this.listener = listener;
	}

	public void Update()
	{
		this.SetTargetValue();
		if (this.processRotate && !this.isOpen)
		{
			float timeProgress = 0f;
			float doorValue = 0f;
			this.Open(ref timeProgress, ref doorValue);
			if (timeProgress >= 1f)
			{
				this.processRotate = false;
				this.isOpen = true;
				this.listener.OnDoorOpened();
				return;
			}
		}
		else if (this.processRotate && this.isOpen)
		{
			float timeProgress = 0f;
			float doorValue = 0f;
			this.Close(ref timeProgress, ref doorValue);
			if (timeProgress >= 1f)
			{
				this.processRotate = false;
				this.isOpen = false;
				this.listener.OnDoorClosed();
			}
		}
	}

	protected virtual void Open(ref float timeProgress, ref float value)
	{
		// Opening is stretched to 1.8 times the duration, so a duration of 1 opens in 1.8 seconds.
		timeProgress = (Time.time - this.startTime) / (this.duration * 1.8f);
		value = Mathfx.Berp(this.startValue, this.targetValue, timeProgress);
		// The angle is mapped to 0–1 and back again in UpdateTransform. With start 0 and target
		// 90, an angle of 45 becomes 0.5 and then 45 again, which gives subclasses a normalised
		// value to work with.
		value = this.ConvertRotValueTo01(value);
		this.UpdateTransform(value);
	}

	protected virtual void Close(ref float timeProgress, ref float value)
	{
		timeProgress = (Time.time - this.startTime) / this.duration;
		// Closing runs from target to start, so the normalised value moves from 1 to 0.
		value = Mathfx.Coserp(this.targetValue, this.startValue, timeProgress);
		value = this.ConvertRotValueTo01(value);
		this.UpdateTransform(value);
	}

	protected virtual void UpdateTransform(float value)
	{
		value = this.ConvertRotValueFrom01(value);
		// The one angle is scaled per axis. With yMultiplier 1 and the others 0, an angle of 45
		// gives a rotation of (0, 45, 0).
		base.transform.localRotation = Quaternion.Euler(value * this.xMultiplier, value * this.yMultiplier, value * this.zMultiplier);
	}

	protected virtual void SetTargetValue()
	{
		this.startValue = this.startRot;
		this.targetValue = this.targetRot;
	}

	public void ManageCaseState(bool value)
	{
		this.isOpen = value;
		this.processRotate = true;
		this.startTime = Time.time;
	}

	protected float ConvertRotValueTo01(float value)
	{
		// startRot and targetRot must differ, or this divides by zero.
		return (value - this.startValue) / (this.targetValue - this.startValue);
	}

	protected float ConvertRotValueFrom01(float value)
	{
		return value * (this.targetValue - this.startValue) + this.startValue;
	}

	public ISimpleDoor listener;

	public bool isOpen;

	public bool processRotate;

	[SerializeField]
	private float targetRot;

	[SerializeField]
	private float startRot;

	protected float startValue;

	protected float targetValue;

	public float duration = 1f;

	[Range(0f, 1f)]
	public float xMultiplier;

	[Range(0f, 1f)]
	public float yMultiplier;

	[Range(0f, 1f)]
	public float zMultiplier;

	private float startTime;
}
