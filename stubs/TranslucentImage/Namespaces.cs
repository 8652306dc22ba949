// Stand-in for the LeTai Translucent Image asset: namespaces the game imports.
namespace LeTai.Asset.TranslucentImage { }
namespace LeTai.Asset.TranslucentImage.Demo { }
namespace LeTai.TranslucentImage { }
namespace LeTai.Utility { }
