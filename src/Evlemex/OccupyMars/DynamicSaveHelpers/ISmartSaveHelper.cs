/*
 * Extends tag-keyed saving with object-keyed calls that check, load or save by object alone or by
 * object plus identifier, including SaveFact, which records an identifier without a value.
 */
namespace Evlemex.OccupyMars.DynamicSaveHelpers
{
    public interface ISmartSaveHelper : ISaveHelper
    {
        bool Exists(object obj, string saveIdentifier);

        bool ExistsSaveFor(object obj);

        T LoadSaveFor<T>(object obj);

        T Load<T>(object obj, string identifier);

        void SaveFact(object obj, string saveIdentifier);

        void SaveData<T>(object obj, T saveObject);

        void SaveValueFor<T>(object obj, string identifier, T value);
    }
}
