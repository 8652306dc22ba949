/// <summary>
/// Three control point modes with implicit values: Free is 0, Aligned 1 and Mirrored 2.
/// </summary>
public enum BezierControlPointMode {
	
	Free,
	
	Aligned,

	Mirrored
}
