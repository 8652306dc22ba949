// Stand-in for the Aura 2 volumetric lighting asset: namespaces the game imports.
namespace Aura2API { }
