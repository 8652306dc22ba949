/*
 * Fills the inspector with a semitrailer's name, description and icon. The trailer type selects an
 * item database entry by name. That entry supplies the translated description and, for
 * non-container trailers, the display name. The icon is copied from the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UltimateSurvivalMod;
using UltimateSurvival;

public class SemiTrailerInspectorWindow : UIElementInspectorWindow<SemiTrailerDragContainer, SemiTrailerDragElement> 
{
	[Header("Item Info")]
	[SerializeField] protected TextMeshProUGUI itemName;
	[SerializeField] protected TextMeshProUGUI mainDescription;
	[SerializeField] protected Image icon;

	public override void SetInfo(SemiTrailerDragElement dragElement)
	{
		base.SetInfo(dragElement);

		ItemData item = null;

		// Only the four trailer types listed below set item; for any other type it stays null.
		switch (dragElement.SemiTrailer.semiType)
		{
			case Trailer.SemiTruckType.Container :
				InventoryController.Instance.Database.FindItemByName("SemiTContainer", out item);
				break;
			case Trailer.SemiTruckType.Tipper :
				InventoryController.Instance.Database.FindItemByName("SemiTTipper", out item);
				break;
			case Trailer.SemiTruckType.Tank :
				InventoryController.Instance.Database.FindItemByName("SemiTTank", out item);
				break;
			case Trailer.SemiTruckType.Tank3in1 :
				InventoryController.Instance.Database.FindItemByName("SemiTTank3In1", out item);
				break;
		}

		// Containers show their own containerName instead of the database name.
		if(dragElement.SemiTrailer.semiType == Trailer.SemiTruckType.Container)
			itemName.text = ((ShredderSemiContainer)dragElement.SemiTrailer).containerName;
		else
			itemName.text = item.TranslationName == KeyTranslation.None ? item.Name : Language.Get(item.TranslationName);

		// Without a description key the text is cleared, so a previously inspected trailer's
		// description does not remain.
		if (item.TranslationDescription != KeyTranslation.None)
			mainDescription.text = Language.Get(item.TranslationDescription);
		else
			mainDescription.text = "";

		icon.sprite = dragElement.Icon.sprite;
	}
}
