/*
 * Declares tag-keyed generic storage: an existence check, loading a value or an array, loading
 * with a default fallback, and saving.
 */
namespace Evlemex.OccupyMars.DynamicSaveHelpers
{
    public interface ISaveHelper
    {
        bool Exists(string tag);

        T Load<T>(string tag);

        T[] LoadArray<T>(string tag);

        T LoadIfExistsOrDefault<T>(string tag, T defaultValue);

        void Save<T>(string tag, T value);
    }
}
