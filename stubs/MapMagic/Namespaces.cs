// Stand-in for the MapMagic terrain generator asset: namespaces the game imports but takes no types from.
namespace MapMagic { }
namespace MapMagic.Terrains.GraphGenerator { }
