/// <summary>
/// Toggles an interior object and reacts when the tablet is shown or hidden.
/// </summary>
public interface IObjectInterior
{
    void ChangeObjectState(bool activeState);
    void AssignInteriorsToChange(InteriorsToChange interiorsToChange);
    void ManageOnTabletShow(Monitor2 monitor2);
    void ManageOnTabletHide();
}
