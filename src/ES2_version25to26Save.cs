/*
 * Saved normal-item record with an added quest-item flag. One constructor upgrades an older record
 * by copying its three fields; another sets all four directly.
 */
#region class for saving items with info about is an item a quest item

[System.Serializable]
public class ItemNormalES2_V20 : ItemNormalES2
{
	public bool questItem;

	public ItemNormalES2_V20()
	{
	}

	/// <summary>
	/// questItem is not copied, so an upgraded record starts with it false.
	/// </summary>
	public ItemNormalES2_V20(ItemNormalES2 oldData)
	{
		this.itemID = oldData.itemID;
		this.amountInStack = oldData.amountInStack;
		this.position = oldData.position;
	}

	public ItemNormalES2_V20(int itemID, int amountInStack, int position, bool questItem)
	{
		this.itemID = itemID;
		this.amountInStack = amountInStack;
		this.position = position;
		this.questItem = questItem;
	}
}
#endregion
