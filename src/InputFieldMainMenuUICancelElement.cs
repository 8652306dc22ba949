/*
 * On cancel, ends editing of the inherited input field and asks to leave the queue.
 */
using UnityEngine;

public class InputFieldMainMenuUICancelElement : UIInputFieldCancelElement
{
	public override GameObject GetFirstSelected()
	{
		return gameObject;
	}

	public override bool OnCancel(out bool removeElement)
	{
		removeElement = true;
		Deselect();
		return true;
	}

	public void Deselect()
	{
		inputField.DeactivateInputField(false);
	}
}
