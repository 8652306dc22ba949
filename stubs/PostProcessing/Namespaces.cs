// Stand-in for Unity's Post Processing Stack v2 package: namespaces the game imports.
namespace UnityEngine.Rendering.PostProcessing { }
