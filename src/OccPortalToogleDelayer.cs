/*
 * Opens or closes an OcclusionPortal either at once or after a set delay, and reports through
 * IsChangingState while a delayed change is pending. An immediate Open or Close stops all pending
 * delayed changes first. A delayed call does not stop earlier delayed calls, so an older one can
 * still fire later.
 */
using System.Collections;using UnityEngine;
public class OccPortalToogleDelayer : MonoBehaviour{
	public bool openDelay;
	public bool closeDelay;
	private bool isChangingState;
	public bool IsChangingState { get { return isChangingState; } }
	public float openDelayTime = 3;
	public float closeDelayTime = 3;
	public OcclusionPortal occPort;
	public void Open() { if (openDelay) { StartCoroutine(Excecute(openDelayTime, 1)); } else { StopCoroutines(); occPort.open = true; } }
	public void Close() { if (closeDelay) { StartCoroutine(Excecute(closeDelayTime, 0)); } else { StopCoroutines(); occPort.open = false; } }
	public void StopCoroutines() { StopAllCoroutines(); isChangingState = false; }
	/// <summary>
	/// A type of 0 closes the portal and any other value opens it; the pending flag is cleared only
	/// after the change is applied.
	/// </summary>
	IEnumerator Excecute(float delay, int type) { isChangingState = true; yield return new WaitForSeconds(delay); if (type == 0) { occPort.open = false; } else { occPort.open = true; } isChangingState = false; }
	[ContextMenu("TogglePortal")]
	public void TogglePortal() { occPort.open = !occPort.open; }
}
