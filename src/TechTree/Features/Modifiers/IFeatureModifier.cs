namespace TechTree.Features.Modifiers
{
    /// <summary>
    /// What unlocking one technology feature changes in the game.
    /// </summary>
    public interface IFeatureModifier
    {
        void ApplyModifier();
    }
}
