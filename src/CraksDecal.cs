/*
 * A crack decal that grows with each ApplyDamage call and restarts a 5-second idle timer. When the
 * timer runs out, it fades and destroys itself, and it also goes away when the linked entity dies.
 */
using System.Collections;
using UltimateSurvival;
using UnityEngine;

public class CraksDecal : MonoBehaviour
{
	[HideInInspector] public GenericVitals genericVitals;
	[HideInInspector] public BuildStepByStepBase buildStepByStep;
	private Material mat;
	private Color color;
	private float pow;
	private IEnumerator hideCourtine;

	void Start()
	{
		// The instanced material is handed to the Projector so that tint and mask changes show in
		// the projection.
		mat = GetComponent<Renderer>().material;
		color = mat.GetColor("_TintColor");
		pow = mat.GetFloat("_MaskPow");
		GetComponent<Projector>().material = mat;
		Invoke("Clear", 5f);
	}

	public void Setup(BuildStepByStepBase reference)
	{
		buildStepByStep = reference;
	}

	public void Setup(GenericVitals reference)
	{
		genericVitals = reference;
		genericVitals.Entity.Death.AddListener(destroyCracks);
	}

	IEnumerator hide()
	{
		// Alpha drops by 0.06 every 0.01 seconds, so from 1.0 it takes about 17 steps.
		while (color.a > 0.02f) {
			mat.SetColor("_TintColor", color);
			yield return new WaitForSeconds(0.01f);
			color.a -= 0.06f;
		}

		color.a = 0.01f;
		mat.SetColor("_TintColor", color);
		yield return new WaitForSeconds(0.01f);
		if (genericVitals)
			genericVitals.Entity.Death.RemoveListener(destroyCracks);
		Destroy(gameObject);
	}

	public void ApplyDamage()
	{
		// Alpha rises by 0.06 per hit until it reaches 1. After that, each hit lowers the mask
		// power by 0.01 until it is no longer above 0.2.
		if (color.a < 1) {
			color.a += 0.06f;
			mat.SetColor("_TintColor", color);
		} else if (pow > 0.2) {
			pow -= 0.01f;
			mat.SetFloat("_MaskPow", pow);
		}

		if (hideCourtine != null) {
			StopCoroutine(hideCourtine);
			hideCourtine = null;
		}

		CancelInvoke("Clear");
		Invoke("Clear", 5f);
	}

	void Clear()
	{
		hideCourtine = hide();
		StartCoroutine(hideCourtine);
	}

	public void destroyCracks()
	{
		if (genericVitals)
			genericVitals.Entity.Death.RemoveListener(destroyCracks);
		Destroy(gameObject);
	}
}
