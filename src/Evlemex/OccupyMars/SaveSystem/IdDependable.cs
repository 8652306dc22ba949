/*
 * Abstract base for Odin-serialized components that can take an id from an outside caller through
 * CreateIdFromExisted.
 */
namespace Evlemex.OccupyMars.SaveSystem {
    using Sirenix.OdinInspector;

    public abstract class IdDependable : SerializedMonoBehaviour {
        public bool ShouldBeCreatedFromOutside { get; }
        public abstract void CreateIdFromExisted(string id);
    }
}
