// Stand-in for the Volumetric Fog & Mist asset: namespaces the game imports.
namespace VolumetricFogAndMist { }
