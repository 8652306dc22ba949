// Stand-in for Unity's Cinemachine package: namespaces the game imports but takes no types from.
namespace Cinemachine.Utility { }
namespace Cinemachine.Examples { }
