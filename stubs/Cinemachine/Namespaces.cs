// Stand-in for Unity's Cinemachine package: namespaces the game imports.
namespace Cinemachine { }
namespace Cinemachine.Utility { }
namespace Cinemachine.Examples { }
