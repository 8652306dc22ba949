// Stand-in for the Volumetric Light Beam asset: namespaces the game imports.
namespace VLB { }
