/*
 * Singleton holding the current menu state, starting at Menu.None.
 */
using UltimateSurvival;
using UltimateSurvival.ET;
using UnityEngine;

internal class MenuGUIController : MonoSingleton<MenuGUIController>
{

    public Value<Menu> State = new Value<Menu>(Menu.None);
}
