/// <summary>
/// A group of control keys lit on RGB devices while its input map is active. RGBcontroller's
/// ControlKeys is indexed by the value, so the order follows that list.
/// </summary>
[System.Serializable]
public enum SetOfKeys
{
    None,
    Rover,
    Quad,
    Crain,
    WorkBench,
    Helicopter,
    LoadingScreen
}
