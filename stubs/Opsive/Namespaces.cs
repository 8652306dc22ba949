// Stand-in for the Opsive Third Person Controller asset: namespaces the game imports.
namespace Opsive.ThirdPersonController { }
