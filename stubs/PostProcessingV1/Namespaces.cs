// Stand-in for Unity's older Post Processing Stack (v1): namespaces the game imports.
namespace UnityEngine.PostProcessing { }
