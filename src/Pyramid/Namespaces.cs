// Namespaces of the Pyramid libraries that src/ imports; the types they hold live in the files beside this one.
namespace Pyramid.States { }
namespace Pyramid.SignalSystem { }
namespace Pyramid.Signal { }
namespace Pyramid.Common.Helpers { }
namespace Pyramid.Common.Extensions { }
namespace Pyramid.WaterSpotSystem { }
namespace Pyramid.Server.Common { }
namespace Pyramid.ProfileEditor { }
namespace Pyramid.PlayFab { }
namespace Pyramid.Pipboy.Data { }
namespace Pyramid.MissionSystem { }
namespace Pyramid.LanvarexTools.Automaator { }
namespace Pyramid.InputSystem { }
namespace Pyramid.FundamentalsOfNumbers.Scripts.Minigame { }
namespace Pyramid.Core { }
namespace Pyramid.Attributes.TextMeshPro { }
namespace Pyramid.Attributes.Generic { }
