namespace TechTree.Features
{
    /// <summary>
    /// A feature unlocked by the name of a technology's feature rather than by a level.
    /// </summary>
    public interface IFeature
    {
        void Unlock(string technologyFeature);
    }
}
