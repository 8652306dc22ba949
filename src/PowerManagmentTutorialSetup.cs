/*
 * Tutorial setup that, after the base setup coroutine completes, passes the setup's
 * ObjectSpawnObserver to each configured cable creator, disables the tablet's inventory button and
 * tries to add 999 of the item named by the string to the hotbar container.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem;
using UltimateSurvival;
using UnityEngine;

public class PowerManagmentTutorialSetup : TutorialSetup
{
    [SerializeField]
    private List<CableCreatorReferences> cableCreatorReferences = new List<CableCreatorReferences>();

    public override IEnumerator StartTutorial()
    {
        yield return base.StartTutorial();

        foreach (CableCreatorReferences cubeRef in cableCreatorReferences)
            cubeRef.InjectTutorialDisposer(ObjectSpawnObserver);

        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, false);
        MonoSingleton<UltimateSurvival.InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem("Kabel cienki", 999, out _);
    }
}
