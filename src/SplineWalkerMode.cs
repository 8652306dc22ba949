/// <summary>How a SplineWalker travels its spline: once to the end, or round and round.</summary>
public enum SplineWalkerMode
{
    Once,
    Loop
}
