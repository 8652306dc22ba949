// Stand-in for the FischlWorks fog of war asset: namespaces the game imports.
namespace FischlWorks_FogWar { }
