// Stand-in for the RootMotion Final IK asset: namespaces the game imports.
namespace RootMotion { }
