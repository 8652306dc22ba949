/*
 * Highlights the selected tech-board category tab, using a separate sprite pair per tab.
 * imagesSelected[i] and imagesDeselected[i] must line up with tabButtons[i].
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TabGroupTechBoardCategories : MonoBehaviour, ITabGroup
{
	[SerializeField]
	protected List<Button> tabButtons = new List<Button>();
	[SerializeField]
	protected List<Sprite> imagesSelected = new List<Sprite>();
	[SerializeField]
	protected List<Sprite> imagesDeselected = new List<Sprite>();
	[SerializeField]
	private Button selectedTab;

	/// <summary>
	/// ResetTabs runs before the selected sprite is set. A button that is not in the list gives
	/// index -1 and an out-of-range access.
	/// </summary>
	public void OnTabSelected(Button button)
	{
		selectedTab = button;
		ResetTabs();
		var index = tabButtons.IndexOf(button);
		tabButtons[index].GetComponent<Image>().sprite = imagesSelected[index];
	}

	public void ResetTabs()
	{
		for (int i = 0; i < tabButtons.Count; i++)
		{
			if (selectedTab == null || tabButtons[i] != selectedTab)
				tabButtons[i].GetComponent<Image>().sprite = imagesDeselected[i];
		}
	}

	public void Subscribe(Button button)
	{
	}
}
