/*
 * Shredder building that routes its inventory, power check and power device through an attached
 * ShredderPrinterPanel, and tracks whether a rover trailer is in its drop trigger. Init2 waits two
 * seconds, then takes the rover enabler and its trailer from CrainManipulation.
 * InitCampaignCrusher starts the panel's Start coroutine, waits one frame, then fully builds the
 * piece and stocks the panel's input container with four materials. On death, the base, the panel,
 * the rover snap and the vitals are torn down in that order.
 */
using System.Collections;
using BaseClasses;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;
using UnityEngine;
using UnityEngine.Serialization;

public class BigShredder : ShredderBase
{
    public ShredderPrinterPanel shredderPrinterPanel;

    protected RoverEnabler roverEnabler;

    public RoverEnabler RoverEnabler
    {
        get { return roverEnabler; }
    }

    private void Awake()
    {
        shredderPrinterPanel.Awake();
    }

    protected override IEnumerator Init2()
    {
        // roverEnabler and trailer stay unset during this wait, so HasRover returns false for the
        // first two seconds.
        yield return new WaitForSeconds(2f);

        roverEnabler = CrainManipulation.Instance._roverEnabler;
        trailer = roverEnabler.tyl.GetComponent<Trailer>();
    }


    public IEnumerator InitCampaignCrusher()
    {
        
        
        // The panel's Start coroutine begins here, and the one-frame yield passes before the piece
        // is built and stocked.
        StartCoroutine(shredderPrinterPanel.Start());
        yield return null;
        BuildCampaignCrusher();
    }

    public void BuildCampaignCrusher()
    {
        // Marks the piece as built, jumps its build progress to the last step and registers its
        // building data.
        BuildingPiece bp = GetComponent<BuildingPiece>();
        bp.SetState(PieceState.Builded, false, true);
        GetComponent<BuildStepByStep>().setToMax();

        BuildingData.CreateData(bp.ID, bp.transform, bp.buildingColor);

        ItemDatabase db = InventoryController.Instance.Database;
        int amountOfFe = 2000;
        int amountOfSi = 2000;
        int amountOfAl = 2000;
        int amountOfCa = 2000;
        // Each material is added only when the database exists and holds an item of that name; all
        // four amounts are 2000 units.
        if (db && db.FindItemByName("Iron", out ItemData data))
        {
            shredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(data, amountOfFe);
        }

        if (db && db.FindItemByName("Aluminium", out data))
        {
            shredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(data, amountOfAl);
        }

        if (db && db.FindItemByName("Calcium", out data))
        {
            shredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(data, amountOfCa);
        }

        if (db && db.FindItemByName("Silicon", out data))
        {
            shredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(data, amountOfSi);
        }
    }


    public void onFinishTutorial()
    {
        GetComponent<PieceVitals>().m_Resistance = 0;
    }

    /// <summary>
    /// Returns true only when the trailer is known, this shredder's drop trigger is occupied and
    /// the static Trailer.IsOnRestrictedArea flag is set.
    /// </summary>
    public bool HasRover()
    {
        if (trailer == null)
        {
            return false;
        }

        if (!stayInBlockDropingTrigger)
        {
            return false;
        }

        return Trailer.IsOnRestrictedArea;
    }

    /// <summary>
    /// Records the trigger state both locally and on the static Trailer flag. The drop-zone flag is
    /// only ever set to true here, and only when the TrailerChanger is idle and the collider is
    /// tagged Feeder. CheckPosition then runs in every case.
    /// </summary>
    public override void SemiTrailerCheck(bool value, Collider other)
    {
        stayInBlockDropingTrigger = value;
        Trailer.IsOnRestrictedArea = value;
        if (!GetComponent<TrailerChanger>().isWorking)
        {
            if (value && other.CompareTag("Feeder"))
            {
                Trailer.isOnDropZone = value;
            }
        }

        CheckPosition();
    }


    /// <summary>
    /// The same container that BuildCampaignCrusher stocks serves as the shredder's inventory.
    /// </summary>
    protected override ItemContainer GetShredderInventory()
    {
        return shredderPrinterPanel.printerPanelInventoryDropDown.ContainerToPrinter;
    }


    /// <summary>
    /// Power is judged entirely by the printer panel.
    /// </summary>
    public override bool HasEnoughPower()
    {
        return shredderPrinterPanel.HasPower();
    }


    public override Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice GetPowerDevice()
    {
        return shredderPrinterPanel.powerDevice;
    }

    public override void BasicDeathMethod()
    {
        base.BasicDeathMethod();
        shredderPrinterPanel.basicDeathMethod();
        SnapRoverAfterDestroy();
        GetComponent<PieceVitals>().basicDeathMethod();
    }
}
