using UnityEngine.UI;

/// <summary>
/// Sets the explicit navigation links of UI selectables for gamepad and keyboard. Each setter
/// changes only its own link and keeps the navigation mode; SetNavigationMode sets the mode.
/// </summary>
public static class SelectableNavigationExtensions
{
    public static void SetNavigationMode(this Selectable selectable, Navigation.Mode mode)
    {
        Navigation navigation = selectable.navigation;
        navigation.mode = mode;
        selectable.navigation = navigation;
    }

    public static void SetNavigationUp(this Selectable selectable, Selectable up)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnUp = up;
        selectable.navigation = navigation;
    }

    public static void SetNavigationDown(this Selectable selectable, Selectable down)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnDown = down;
        selectable.navigation = navigation;
    }

    public static void SetNavigationLeft(this Selectable selectable, Selectable left)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnLeft = left;
        selectable.navigation = navigation;
    }

    public static void SetNavigationRight(this Selectable selectable, Selectable right)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnRight = right;
        selectable.navigation = navigation;
    }

    public static void SetNavigationVertical(this Selectable selectable, Selectable up, Selectable down)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnUp = up;
        navigation.selectOnDown = down;
        selectable.navigation = navigation;
    }

    /// <summary>
    /// All four links at once, in the order up, right, down, left.
    /// </summary>
    public static void SetNavigationFull(this Selectable selectable, Selectable up, Selectable right, Selectable down, Selectable left)
    {
        Navigation navigation = selectable.navigation;
        navigation.selectOnUp = up;
        navigation.selectOnRight = right;
        navigation.selectOnDown = down;
        navigation.selectOnLeft = left;
        selectable.navigation = navigation;
    }
}
