namespace UltimateSurvival.GUISystem
{
    /// <summary>One crafting order: the item to make and how many of it.</summary>
    public class CraftData
    {
        public ItemData Result;
        public int Amount = 1;
    }
}
