/*
 * Passes player interaction and raycast events from a shelf to its Drawer and keeps the crosshair
 * prompt in step with the drawer state.
 */
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

/*
 * Класс, предназначенный для взаимодействия с каждым из шкафчиков процессора еды
 */
public class ShelfInteractable : UpgradableObject
{
    public Drawer drawer;

    public override void OnInteract (PlayerEventHandler player)
    {
        // Acts only when the local player holds nothing and the component list is not being
        // displayed.
        if (GameController.LocalPlayer.EquippedItem.Get() == null && !isDisplaing) 
        {
            drawer.OnInteract(player);
        }
    }

    public override void OnRaycastStart (PlayerEventHandler player, bool allowInteraction)
    {
        drawer.OnRaycastStart(player, allowInteraction);
    }

    public override void OnRaycastUpdate (PlayerEventHandler player, bool allowInteraction)
    {
        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        
        
        // While displaying, the component list replaces the drawer's own raycast update.
        if (isDisplaing) 
        {
            DisplayComponenetList();
        }else 
        {
            drawer.OnRaycastUpdate(player, allowInteraction);
        }
        // The prompt reads Up while the drawer is closed and Down while it is open.
        if (!drawer.Open) 
        {
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Up));
        }
        else 
        {
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Down));
        }
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        drawer.OnRaycastEnd(player);
    }
}
