/// <summary>
/// Door callbacks for the door's opened and closed events.
/// </summary>
public interface ISimpleDoor
{
    void OnDoorOpened();
    void OnDoorClosed();
}
