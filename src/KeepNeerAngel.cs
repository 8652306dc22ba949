/*
 * Also runs in edit mode. With text assigned, the display refreshes on a countdown and shows
 * either KeepNear plus a random 0 to 2 as a reading, or the local clock time. With no text, Start
 * instead begins an endless DOTween loop: Down and UP each rotate the local z angle to just below
 * or just above KeepNear, and each chains to the other when it completes.
 */
using UnityEngine;
using System.Collections;
using System;
using TMPro;
using UltimateSurvival;
using DG.Tweening;

[ExecuteInEditMode()]
public class KeepNeerAngel : MonoBehaviour
{
	[SerializeField] float timeSincePulseChange;

	public int KeepNear;
	public TextMeshProUGUI text;
	public bool showSpeed;

	public Value<int> value = new Value<int>(0); //value albo statyczny albo inny

	public float proportionalvalue; //wartosc dla wychylenia wskazowki

	IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		if (text != null)
		{
			UpdateDisplay();
		}
		else
		{
			UP();
		}
	}


	void Update()
	{
		if (text == null)
			return;

		timeSincePulseChange -= Time.deltaTime;

		if (timeSincePulseChange < 0.0f)
		{
			UpdateDisplay();
		}
	}

	public void UpdateDisplay()
	{
		if (showSpeed)
		{
			// This is integer division, so KeepNear must be nonzero. For example, KeepNear 60
			// gives 150/60 = 2 seconds, because the 2.5 is cut to 2.
			timeSincePulseChange = 150 / KeepNear;
			// The int overload of Random.Range excludes the maximum, so the added value is 0, 1 or
			// 2.
			value.Set(KeepNear + UnityEngine.Random.Range(0, 3));			
			// KeepNear 60 gives 0.75, and each further 70 adds 1, so KeepNear 130 gives 1.75.
			proportionalvalue = 0.75f + (KeepNear - 60f) / 70f; //70 anty proporcjonalnie

			text.text = value.Get().ToString();
		}
		else
		{
			DateTime myDate = System.DateTime.Now;
			// The fields are not zero-padded, so five past nine shows as "9:5".
			text.text = myDate.Hour + ":" + myDate.Minute;
		}

	}

    public void Down()
    {
        float random = UnityEngine.Random.Range(0, 3);
		// A fast 0.3 second swing down is followed by a slower 1 second swing up, and the two
		// calls repeat each other for as long as the tweens run.
		transform.DOLocalRotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, KeepNear - random), 0.3f).SetEase(Ease.OutCubic).OnComplete(UP);
    }
    public void UP()
    {
        float random = UnityEngine.Random.Range(0, 3);
		 transform.DOLocalRotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, KeepNear + random), 1f).SetEase(Ease.OutCubic).OnComplete(Down);
    }
}
