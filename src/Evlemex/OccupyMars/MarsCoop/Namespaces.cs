// Namespaces of the game's co-op and networking parts that src/ imports.
namespace Evlemex.OccupyMars.MarsCoop.Components { }
namespace Evlemex.OccupyMars.MarsCoop.RockCollectibles { }
namespace Evlemex.OccupyMars.Networking { }
namespace Evlemex.OccupyMars.Network.MirrorEx { }
namespace Evlemex.OccupyMars.Services { }
