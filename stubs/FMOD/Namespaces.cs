// Stand-in for the FMOD for Unity integration: namespaces the game imports.
namespace FMODUnity { }
