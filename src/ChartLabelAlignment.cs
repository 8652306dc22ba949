/// <summary>
/// Two placements for a chart label: Top is 0 and Base is 1.
/// </summary>
public enum ChartLabelAlignment
{
    Top,
    Base
}
