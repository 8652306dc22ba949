/// <summary>
/// Which menu the menu GUI shows; None while no menu is open.
/// </summary>
public enum Menu
{
    None
}
