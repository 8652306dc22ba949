// Stand-in for the Near/Far Object Outline asset: namespaces the game imports.
namespace TngNearFarObjectOutline { }
