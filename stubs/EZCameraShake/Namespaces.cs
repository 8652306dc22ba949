// Stand-in for the EZ Camera Shake asset: namespaces the game imports.
namespace EZCameraShake { }
