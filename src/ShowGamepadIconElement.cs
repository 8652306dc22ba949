/*
 * Base component that follows which input device was used last and passes each change to
 * OnControllerLastUseChange, which subclasses override. It subscribes when enabled and
 * unsubscribes when disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using Rewired;

public class ShowGamepadIconElement : MonoBehaviour
{
	[SerializeField] protected string inputName;

	protected bool lastValueInitialized;

	[SerializeField] public UnityEvent OnChangeToGamepad;
	[SerializeField] public UnityEvent OnChangeToNotGamepad;
	[SerializeField] protected bool disableOnNotGamepad;
    [SerializeField] protected GameObject gameobjectToDisable;

	public string InputName
	{
		get => inputName;
		set => inputName = value;
	}

	protected virtual void OnEnable()
	{
		var padDetect = PadDetector.Instance;
		padDetect.OnControllerLastUseChange += OnControllerLastUseChange;

		// Applies the current device at once, so the element is correct without waiting for the
		// next change.
		OnControllerLastUseChange(PadDetector.Instance.GetLastUsedDevice());
	}

	protected virtual void OnDisable()
	{
		var padDetect = PadDetector.Instance;
		padDetect.OnControllerLastUseChange -= OnControllerLastUseChange;
	}

	public virtual void OnControllerLastUseChange(Controller controller){}

	public virtual void ResetInitialization()
	{
		// Clearing the flag makes a subclass capture its text again on the next gamepad switch.
		lastValueInitialized = false;
	}
}
