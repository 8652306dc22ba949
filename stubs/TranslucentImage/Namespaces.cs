// Stand-in for the LeTai Translucent Image asset: namespaces the game imports but takes no types from.
namespace LeTai.Asset.TranslucentImage.Demo { }
namespace LeTai.TranslucentImage { }
namespace LeTai.Utility { }
