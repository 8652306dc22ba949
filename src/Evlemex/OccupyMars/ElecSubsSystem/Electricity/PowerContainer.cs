/*
 * Runs a power container building that grows by stacking upgrade pieces. On load it follows the
 * chain of upgrade sockets and matches each child piece to the offset that socket expects for it.
 * For each built upgrade it appends the input and output sockets and plugs to the in and out hubs,
 * extends the per-socket value lists and panel lists, and lengthens the collider. onUpgradeDeath
 * undoes this from the tail of the chain, so those lists must stay index-aligned with the hub
 * sockets. Plug connections feed an achievement check, and saved panel state goes through ES2
 * under a key built from the building ID.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival.Building;
using UnityEngine;
using UltimateSurvivalMod;
using Rewired;
using Sirenix.OdinInspector;
using TMPro;
using UltimateSurvival;
using UnityEngine.Events;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine.InputSystem;
using static UltimateSurvival.EntityEventHandler;
using System;
using UMA.Examples;
using Mirror;
using UMA.Platformer;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.SingleMultiSimulation;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
  /// <summary>
  /// Extends the power switch with stacked upgrades; the position offset error is the distance
  /// tolerance onLoad uses to accept a child piece as sitting on a socket.
  /// </summary>
  public class PowerContainer : PowerSwitch , IErrorOffsetSnapper
  {
    public float PositionOffsetError
    {
      get { return this.positionOffsetError; }
      set { this.positionOffsetError = value; }
    }

    public float RotationOffsetError
    {
      get { return this.rotationOffsetError; }
      set { this.rotationOffsetError = value; }
    }

    /// <summary>
    /// Maximum distance, in world units, between an upgrade's position and its socket's expected
    /// offset position for onLoad to accept it.
    /// </summary>
    [SerializeField]
    private float positionOffsetError = 0.01f;
    [SerializeField]
    private float rotationOffsetError = 0.01f;

    private AudioSource _as;

    /// <summary>
    /// Every plug already in either hub at Start reports cable connections to the achievement
    /// check; OnDestroy removes the same handlers.
    /// </summary>
    protected override void Start()
    {
      base.Start();
      foreach (var elem in inHub.plugs)
      {
        elem.actionAfterConnetCable += CheckElectricianAchievement;
      }

      foreach (var elem in outHub.plugs)
      {
        elem.actionAfterConnetCable += CheckElectricianAchievement;
      }
    }

    protected override void OnDestroy()
    {
      foreach (var elem in inHub.plugs)
      {
        elem.actionAfterConnetCable -= CheckElectricianAchievement;
      }

      foreach (var elem in outHub.plugs)
      {
        elem.actionAfterConnetCable -= CheckElectricianAchievement;
      }

      base.OnDestroy();
    }

    public override void startChargingSuit()
    {
      base.startChargingSuit();
    }

    public override SubstanceType getSubstance()
    {
      return SubstanceType.Power;
    }

    /// <summary>
    /// The panel is refreshed first so allValueInput is current. Any running suit charge is stopped
    /// before a new charging coroutine starts from this container; with no input the player only
    /// gets a low-priority no-power message.
    /// </summary>
    public override void startChargingSuitPlug()
    {
        panelSwitch.updateAllPanel();
        if (allValueInput > 0)
        {
          stopChargingSuit();
          MonoSingleton<PlayerAndSuitParams>.
            Instance.
            StartChargingFromElecSubsSocketCoroutine<
              PowerDragCable,
              SinglePowerDevice,
              SingleSectionManager,
              PowerHubManager,
              PowerContainer>(getSubstance(),this);
          
        }
        else
        {
          MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
        }
    }
    /// <summary>
    /// Same as the parameterless overload, but the chosen output plug also needs a positive share
    /// in valueDistribution, so an index outside that list throws.
    /// </summary>
    public void startChargingSuitPlug(int plugId)
    {
        panelSwitch.updateAllPanel();
        if (allValueInput > 0 && valueDistribution[plugId] > 0)
        {

          stopChargingSuit();
          MonoSingleton<PlayerAndSuitParams>.
            Instance.
            StartChargingFromElecSubsSocketCoroutine<
              PowerDragCable,
              SinglePowerDevice,
              SingleSectionManager,
              PowerHubManager,
              PowerContainer>(getSubstance(),this);
          
        }
        else
        {
          MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
        }
    }

    /// <summary>
    /// Makes sure an AudioSource exists, routes it to the first mixer group matching "Master", then
    /// registers the upgrade that just finished building so its vitals report to this container.
    /// </summary>
    public override void onBuildComplete()
    {
      base.onBuildComplete();
      if (!(_as = GetComponent<AudioSource>()))
      {
        _as = gameObject.AddComponent<AudioSource>();
      }
      _as.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.buildingsMixer.FindMatchingGroups("Master")[0];
      upgradeBuildingPieceVitals[temporaryUpgradeBuildingPiece] = temporaryUpgradeBuildingPiece.GetComponent<UnitVitals>();
      SetParentContainerToUpgrades();
    }
     
    /// <summary>
    /// Points every registered upgrade's UnitVitals at this container's vitals, so upgrades share
    /// the container's health state.
    /// </summary>
    protected void SetParentContainerToUpgrades()
    {
      foreach (var buildingPiece in upgradeBuildingPieceVitals.Keys)
      {
        if (buildingPiece.TryGetComponent(out UnitVitals unitVitals))
        {
          unitVitals.ParentVitals = vitals;
        }
      }
    }

    public override bool shouldBeAdd()
    {
      return true;
    }
    
    /// <summary>
    /// With no cable on that output, only the stored share changes. With a cable, the new value is
    /// written between two PlugInDoIfSwitch calls on the same cable and socket: the first passes ok
    /// false and a false sixth argument, the second passes both as true.
    /// </summary>
    public override void distributionChanged(int index, float newValue)
    {
      if (outHub.pluggedDragCable[index] == null)
      {
        valueDistribution[index] = newValue;
      }
      else
      {
        var ok = false;
        outHub.PlugInDoIfSwitch(outHub.pluggedDragCable[index],ref ok,false,false,outHub.sockets[index],false,SubstanceType.Power,true);
        valueDistribution[index] = newValue;

        ok = true;
        outHub.PlugInDoIfSwitch(outHub.pluggedDragCable[index],ref ok,false,false,outHub.sockets[index],true,SubstanceType.Power,true);
      }
    }

    /// <summary>
    /// Rebuilds the upgrade chain from the scene hierarchy. Each outer pass links at most one
    /// piece: the one whose position matches the current socket's offset for that piece's name.
    /// That piece's socket then becomes the next start, so pieces are linked in chain order
    /// whatever their child order.
    /// </summary>
    public override void onLoad()
    {
      var building = GetComponentsInChildren<BuildingPiece>().ToList();
      building.Remove(GetComponent<BuildingPiece>());
      upgradesCount = 0;
      if (building.Count != 0)
      {
        // The page manager lets the panel page through the extra sockets that upgrades add.
        panelSwitch.enablePageManager();
        var trueStart = GetComponent<BuildingPiece>().transform.Find("Socket").GetComponent<Socket>();
        for (int i = building.Count, j = 0; j < i; j++)
        {
          for (int k = 0; k < building.Count; k++)
          {
            if (trueStart.GetPieceOffsetByName(building[k].Name, out Socket.PieceOffset Upoffset) && Vector3.Distance(building[k].transform.position,
                  (trueStart.transform.position +
                   trueStart.transform.TransformVector(Upoffset.PositionOffset))) <
                positionOffsetError)
            {
              trueStart.howManyPieceIsPlaced++;
              building[k].AttachedOn = GetComponent<BuildingPiece>();
              building[k].transform.SetAsLastSibling();
              var socket_after_upgrade = building[k].transform.Find("Socket").GetComponent<Socket>();
              // A built upgrade contributes sockets now. Every list extended here gets one entry
              // per socket, so index i means the same socket across the hubs, the value lists and
              // the panel lists.
              if (building[k].State == PieceState.Builded)
              {
                var In = building[k].transform.Find("BuildTarget/In");
                var sockets = In.GetComponentsInChildren<Socket>();
                inHub.sockets.AddRange(sockets);
                inHub.plugs.AddRange(In.GetComponentsInChildren<BasePlugSocket>());
                for (int l = 0; l < sockets.Length; l++)
                {
                  inHub.pluggedDragCable.Add(null);
                  valueGained.Add(0);
                  panelSwitch.InputSprites.Add(dataStorage.powerDefaultTabletIcon);
                  panelSwitch.OutputSprites.Add(dataStorage.powerDefaultTabletIcon);
                  panelSwitch.InDeviceNames.Add(dataStorage.getDefaultInputDeviceName());
                  valueInput.Add(0);
                }

                In.parent = inHub.transform;


                var Out = building[k].transform.Find("BuildTarget/Out");
                var sockets2 = Out.GetComponentsInChildren<Socket>();
                outHub.sockets.AddRange(sockets2);
                outHub.plugs.AddRange(Out.GetComponentsInChildren<BasePlugSocket>());
                for (int l = 0; l < sockets2.Length; l++)
                {
                  outHub.pluggedDragCable.Add(null);
                  valueDistribution.Add(0);
                }
                foreach (var plug in Out.GetComponentsInChildren<BasePlugSocket>())
                {
                  plug.InteractableUse = chargeObj;
                }

                Out.parent = outHub.transform;

                upgradesCount++;

                // Only below upgradesLimit does the new top socket join the container's own
                // sockets and accept a further upgrade through onUpgrade.
                if (upgradesCount < upgradesLimit)
                {
                  GetComponent<BuildingPiece>().Sockets.Add(socket_after_upgrade);
                  socket_after_upgrade.DoAfterBuilding.AddListener(onUpgrade);
                  socket_after_upgrade.Piece = GetComponent<BuildingPiece>();
                }

                // Each built upgrade moves the collider centre 1 back along z and grows its depth
                // by 2. For example, two upgrades give centre z -2 and size z +4.
                BoxCollider coll = GetComponent<BoxCollider>();
                coll.center = new Vector3(coll.center.x, coll.center.y, coll.center.z - 1);
                coll.size = new Vector3(coll.size.x, coll.size.y, coll.size.z + 2);
              }
              else
              {
                // An unfinished upgrade adds no sockets yet; when its build completes,
                // onBuildComplete registers its vitals.
                building[k].GetComponent<BuildStepByStep>().OnBuildComplete +=
                  onBuildComplete;
                temporaryUpgradeBuildingPiece = building[k];
              }

              // The upgrade's own socket is taken off the piece and becomes the start for matching
              // the next upgrade in the chain.
              building[k].removeSocket(socket_after_upgrade);
              trueStart = socket_after_upgrade;
              break;
            }
          }
        }
      }

      // Every child piece that has UnitVitals is registered here, including ones the chain walk
      // did not match.
      foreach (var buildingPiece in building)
      {
        if (buildingPiece.TryGetComponent(out UnitVitals unitVitals))
        {
          upgradeBuildingPieceVitals.Add(buildingPiece, unitVitals);
          unitVitals.ParentVitals = vitals;
        }
      }
      
      // Saved panel state is keyed by the tag string plus this building's ID, the same key onSave
      // writes.
      if (ES2.Exists("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID.ToString()))
      {
      
        PowerSwitchES2 temporarySwitch = ES2.Load<PowerSwitchES2>("BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID.ToString());
        panelSwitch.onLoad(temporarySwitch);
      }
    }

    public override void onSave()
    {
      // When the board is broken or not installed, only the board's real value distribution is
      // saved under the container key; otherwise the base save runs.
      if (boardController.isBroken || !boardController.isInstalled)
      {
        var powerSwitchES2 = new PowerSwitchES2(boardController.RealValueDistribution.ToArray());
        ES2.Save(powerSwitchES2,"BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID.ToString());
      }
      else
      {
        base.onSave();
      }
    }

    /// <summary>
    /// After the base recalculation, every upgrade's plug status follows this container's supply
    /// state.
    /// </summary>
    public override void checkAllToCalcInput()
    {
      base.checkAllToCalcInput();
      foreach (var buildingPieceVitals in upgradeBuildingPieceVitals)
      {
        buildingPieceVitals.Value.SetPlugStatusBySupplyForce(isSupplied.Get());
      }
    }

    /// <summary>
    /// Removes the destroyed upgrade and every upgrade above it in the chain. howManiDestryoed
    /// counts UBP plus all later pieces; for example, with three upgrades and UBP at index 1, it is
    /// 2.
    /// </summary>
    public virtual void onUpgradeDeath(BuildingPiece UBP)
    {
      var building = new List<BuildingPiece>(GetComponentsInChildren<BuildingPiece>());
      building.Remove(GetComponent<BuildingPiece>());
      int ind = building.IndexOf(UBP);
      int howManiDestryoed = building.Count - ind;
      DamageType dmgType = UBP.GetComponent<EntityEventHandler>().damageType;

      var In = transform.Find("BuildTarget/In");
      var Out = transform.Find("BuildTarget/Out");
      
      // The socket just below the destroyed piece is emptied again: the container's own socket if
      // the first upgrade died, otherwise the previous upgrade's socket.
      if (ind == 0)
      {
        GetComponentInChildren<Socket>().howManyPieceIsPlaced = 0;
        panelSwitch.disablePageManager();
      }
      else
      {
        building[ind - 1].GetComponentInChildren<Socket>().howManyPieceIsPlaced = 0;
      }

      bool lastBuildingBreaking = false;

      // An unbuilt top upgrade never added In and Out parts or collider growth, so the loop and
      // the collider reversal each count one fewer.
      if (building[building.Count - 1].State != PieceState.Builded)
      {
        lastBuildingBreaking = true;
      }


      // Parts are removed from the tail, so pass j takes the In and Out children j from the end
      // and the matching tail ranges of every per-socket list.
      for (int j = 0; j < building.Count - ind - ((lastBuildingBreaking) == true ? 1 : 0); j++)
      {
        upgradesCount--;
        var part = In.GetChild(In.childCount - 1 - j);
        var sockets = part.GetComponentsInChildren<Socket>();
        // Cables on the last sockets.Length indices are disconnected before those entries are
        // removed.
        for (int k = inHub.pluggedDragCable.Count - 1;
          k >= inHub.pluggedDragCable.Count - sockets.Length;
          k--)
        {
          if (inHub.pluggedDragCable[k] != null)
          {
            inHub.pluggedDragCable[k].disconnectAutomatically();
          }

          if (outHub.pluggedDragCable[k] != null)
          {
            outHub.pluggedDragCable[k].disconnectAutomatically();
          }
        }

        // Modify Panel 
        panelSwitch.InputSprites.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);
        // The panel lists are trimmed using inHub.sockets.Count before inHub.sockets itself
        // shrinks, so this order keeps the same tail range for all of them.
        panelSwitch.OutputSprites.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);
        panelSwitch.InDeviceNames.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);
        inHub.sockets.RemoveRange(inHub.sockets.Count - sockets.Length, sockets.Length);
        inHub.pluggedDragCable.RemoveRange(inHub.pluggedDragCable.Count - sockets.Length, sockets.Length);
        inHub.plugs.RemoveRange(inHub.plugs.Count - sockets.Length, sockets.Length);
        valueGained.RemoveRange(valueGained.Count - sockets.Length, sockets.Length);
        valueInput.RemoveRange(valueInput.Count - sockets.Length, sockets.Length);
        Destroy(part.gameObject);

        Component part2 = Out.GetChild(Out.childCount - 1 - j);
        var sockets2 = part2.GetComponentsInChildren<Socket>();
        // Modify Panel
        outHub.sockets.RemoveRange(outHub.sockets.Count - sockets2.Length, sockets2.Length);
        outHub.pluggedDragCable.RemoveRange(outHub.pluggedDragCable.Count - sockets2.Length, sockets2.Length);
        outHub.plugs.RemoveRange(outHub.plugs.Count - sockets2.Length, sockets2.Length);
        valueDistribution.RemoveRange(valueDistribution.Count - sockets2.Length, sockets2.Length);
        Destroy(part2.gameObject);
        
        // Upgrades Mechanic to do Not destory Upgrate when death Last
  
        if (building[building.Count - j - 1] != UBP)
        {
          //Check if between uppgrade were upgrade in state  IN BUILD
          var SBS = building[building.Count - j - 1].GetComponent<BuildStepByStep>();
          // Materials in the removed upgrade go to the inventory on intentional damage or are
          // dropped on a fall: all materials if its build was complete, otherwise only the current
          // ones.
          if (SBS)
          {
            if (SBS.Progres >= SBS.CompletMax)
            {
              if (dmgType == DamageType.Intentional)
              {
                SBS.addAllToInventory();
              }
              else if (dmgType == DamageType.DeathByFall)
              {
                SBS.dropAllItems();
              }
            }
            else
            {
              if (dmgType == DamageType.Intentional)
              {
                SBS.addCurrentToInventory();
              }
              else if (dmgType == DamageType.DeathByFall)
              {
                SBS.dropCurrentItems();
              }
            }
          }

          // UBP itself is skipped; only the upgrades above it have their saved data deleted and
          // are unregistered and destroyed here.
          BuildingData.DeleteDataInside(building[building.Count - j - 1].ID, 
            building[building.Count - j - 1].transform,gameObject);
          upgradeBuildingPieceVitals.Remove(building[building.Count - j - 1]);
          Destroy(building[building.Count - j - 1].gameObject);
        }

      }

      // Reverses the growth of 2 per built upgrade. For example, 2 destroyed gives size.z -4 and centre
      // +2.
      BoxCollider co = GetComponent<BoxCollider>();
      int howManiGrown = howManiDestryoed - (lastBuildingBreaking ? 1 : 0);
      co.center = new Vector3(co.center.x, co.center.y, co.center.z + howManiGrown);
      co.size = new Vector3(co.size.x, co.size.y, co.size.z - (2 * howManiGrown));

      // Clamps both page managers so they never point at a page for an upgrade that no longer
      // exists.
      if (getPanel().inPageManager.actualPage > upgradesCount)
        getPanel().inPageManager.actualPage = upgradesCount;

      if (getPanel().outPageManager.actualPage > upgradesCount)
        getPanel().outPageManager.actualPage = upgradesCount;
    }

    /// <summary>
    /// The map shows the total of all input slots with two decimals; water, oxygen, methane and
    /// storage fields are hidden.
    /// </summary>
    public override void setMapDetailedInfo(PieceVitals vitals, BasePanel basePanel)
    {
        updateValueInput();
        
        float power = 0f;

        for (int i = 0; i < valueInput.Count; i++)
        {
            power += valueInput[i];
        }

        basePanel.BuildingInfoPanel.SetValuePowerText(true, power.ToString("F2"));
        basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
        basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
        basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");

        basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
        basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
        basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
        basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
    }
    
    /// <summary>
    /// Counts connected plugs across both hubs; the achievement unlocks at 8 or more connections.
    /// </summary>
    private void CheckElectricianAchievement()
    {
      int connectedNr = 0;
      foreach (var plug in inHub.plugs)
      {
        if (plug.Connected)
        {
          connectedNr++;
        }
      }
      foreach (var plug in outHub.plugs)
      {
        if (plug.Connected)
        {
          connectedNr++;
        }
      }

      if(connectedNr > 7)
      {
        GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_ELECTRICIAN);
      }
    }
    
    /// <summary>
    /// Maps each upgrade piece to its UnitVitals. onBuildComplete overwrites an entry by key, while
    /// onLoad uses Add.
    /// </summary>
    protected Dictionary<BuildingPiece,UnitVitals> upgradeBuildingPieceVitals = new Dictionary<BuildingPiece,UnitVitals>();
    
    /// <summary>
    /// The energy overlay colour is 1 when supplied and 0 otherwise; oxygen and water overlays show
    /// no colour.
    /// </summary>
    public override void spriteEnergy(PieceVitals vitals)
    {
      if (haveSupply())
      {
        vitals.spriteColorFromParameter(1);
      }
      else
      {
        vitals.spriteColorFromParameter(0);
      }
    }

    public override void spriteOxygen(PieceVitals vitals)
    {
      vitals.spriteNoColor();
    }

    public override void spriteWater(PieceVitals vitals)
    {
      vitals.spriteNoColor();
    }

    [ContextMenu("ShowConnected")]
    public override void showConnectingWith()
    {
      for (int i = 0; i < connectedUnits.Count; i++)
      {
        connectedUnits[i].show();
      }
    }
    [ContextMenu("ShowConnectedSection")]
    public override void showConnectingWithSections()
    {
      for (int i = 0; i < connectedSections.Count; i++)
      {
        connectedSections[i].show();
      }
    }
  }
}
