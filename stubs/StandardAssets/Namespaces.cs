// Stand-in for the engine maker's standard assets namespaces the game imports but uses nothing from (UnityStandardAssets.Utility, UnityStandardAssets.Cameras).
namespace UnityStandardAssets.Utility { }

namespace UnityStandardAssets.Cameras { }
