/*
 * Adds a transfer action to the semitrailer context menu: after the base handling, TRANSFER moves
 * the inspected slot's trailer to the other container.
 */
using UnityEngine;

public class SemiTrailerItemContextMenu : UIElementContextMenu<SemiTrailerDragContainer, SemiTrailerDragElement>
{
	protected override void OptionClicked(ContextMenuActionType actionType, int count, Vector3 position, UIContextMenuOption fromOption)
	{
		base.OptionClicked(actionType, count, position, fromOption);

		switch (actionType)
		{
			case ContextMenuActionType.TRANSFER :
				inspectedDragElement.Parent.TransferToAnotherContainer(inspectedDragElement);
				break;
		}
	}
}
