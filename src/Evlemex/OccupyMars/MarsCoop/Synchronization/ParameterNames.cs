/*
 * String keys naming synchronized state parameters. Because they are const, their values are
 * copied into any referencing assembly at compile time, so changing a value requires rebuilding
 * those assemblies.
 */
namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    /// <summary>
    /// Naming "state" parameters that are synchronized
    /// </summary>
    public static class ParameterNames
    {
        public const string HEALTH = "health";

        public const string DIRT = "dirt";

        public const string ICE = "ice";

        public const string SMOG = "smog";

        public const string PIECE_VITALS = "pieceParameters";

        public const string DOOR_STATE = "doorState";

        /// <summary>
        /// Several values differ from their constant names: ITEM_HOLDER is "slotInfo",
        /// SAVEABLE_ITEM is "itemInfo" and PIECE_VITALS is "pieceParameters". Code comparing
        /// against the string sees only the value.
        /// </summary>
        public const string ITEM_HOLDER = "slotInfo";

        public const string SAVEABLE_ITEM = "itemInfo";

        public const string BOARD_INFO = "boardInfo";

        public const string IS_ENABLED_DISABLED = "isEnabledDisabled";

        public const string SCRUBBER_PARAMETERS = "scrubbterParameters";

        public const string INITIALIZATION_INFO = "initializationInfo";

        public const string ADDED_MATERIALS = "addedMaterials";

        public const string BUILD_PROGRESS = "buildProgress";
    }
}
