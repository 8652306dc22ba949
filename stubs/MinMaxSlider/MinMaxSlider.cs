// Stand-in for the GD.MinMaxSlider asset: src/ imports it but calls none of it.
namespace GD.MinMaxSlider { }
