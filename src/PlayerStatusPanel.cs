/*
 * Tracks which category button of a status panel is selected, stepping the index left or right
 * with wraparound and passing the chosen button to a ButtonKeepSelectedStatus. Awake starts at the
 * first button. The panel can also set every category button's width for the normal or gamepad
 * layout while keeping its height.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusPanel : MonoBehaviour
{
	[SerializeField]
	protected List<Button> categoryButtons = new List<Button>();
	protected int currentSelected;

	[SerializeField]
	protected float buttonsWidthNormal;
	[SerializeField]
	protected float buttonsWidthGamepad;

	[SerializeField]
	protected ButtonKeepSelectedStatus buttonKeepSelectedStatus;

    #region Unity Methods

	private void Awake()
	{
		OnCategoryChange(0);
	}

    #endregion
	public void OnCategoryRight()
	{
		OnCategoryChange(currentSelected + 1);
	}

	public void OnCategoryLeft()
	{
		OnCategoryChange(currentSelected - 1);
	}

	/// <summary>
	/// Out-of-range values snap to the opposite end rather than wrapping by modulo. With three
	/// buttons, 3 becomes 0 and -1 becomes 2, but 5 also becomes 0. The list needs at least one
	/// button, because index 0 is read even when the list is empty.
	/// </summary>
	public void OnCategoryChange(int change)
	{
		currentSelected = change;
		if (currentSelected >= categoryButtons.Count)
		{
			currentSelected = 0;
		}
		else if (currentSelected < 0)
		{
			currentSelected = categoryButtons.Count - 1;
		}
		buttonKeepSelectedStatus.ChangeToSelected(categoryButtons[currentSelected]);
	}

	#region Public Methods
	
	public void ChangeButtonSizeToNormal()
	{
		foreach (var item in categoryButtons)
		{
			item.GetComponent<RectTransform>().sizeDelta = new Vector2(buttonsWidthNormal, item.GetComponent<RectTransform>().sizeDelta.y);
		}
	}

	public void ChangeButtonSizeToGamepad()
	{
		foreach (var item in categoryButtons)
		{
			item.GetComponent<RectTransform>().sizeDelta = new Vector2(buttonsWidthGamepad, item.GetComponent<RectTransform>().sizeDelta.y);
		}
	}
	
	#endregion
}
