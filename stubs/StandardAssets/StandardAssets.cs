// Stand-in for Unity's Standard Assets camera rigs and utility scripts: src/ imports UnityStandardAssets.Cameras and .Utility but calls none of them.
namespace UnityStandardAssets.Cameras { }
namespace UnityStandardAssets.Utility { }
