/// <summary>
/// DisableInteriors is 0, so it is the default; NotDisableInteriors is 1.
/// </summary>
public enum InteriorsState
{
    DisableInteriors,
    NotDisableInteriors
}
