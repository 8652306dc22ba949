/*
 * Spins the object around its local Y axis with very short DOTween rotations.
 */
using DG.Tweening;
using UnityEngine;

public class SawRotate : MonoBehaviour
{
	private void Update()
	{
		// FastBeyond360 lets the huge target angle produce full turns instead of the shortest
		// path.
		base.transform.DOLocalRotate(new Vector3(0f, base.transform.localRotation.y + 9000000f, 0f), 0.05f, RotateMode.FastBeyond360);
	}
}
