/*
 * A power switch building that upgrade pieces can extend. Each piece adds input and output sockets
 * to the switch's hubs. onUpgrade subscribes to the piece's build completion and removes the
 * piece's own socket. onBuildComplete then moves the piece's In and Out sockets under the in and
 * out hubs and grows every parallel list by one entry per socket. It offers a new upgrade socket
 * while the count stays under upgradesLimit. clearKWGained and setKWInFromGained form a two-step
 * cycle: reset the per-input gains, and later copy them into the inputs and refresh the panel.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerSwitch : BaseElecSubsSwitch<SinglePowerDevice, SingleSectionManager, PowerDragCable, PowerHubManager, PowerContainer>
    {
        /// <summary>
        /// Assigned as InteractableUse to every output plug added by an upgrade, so those sockets
        /// offer suit charging.
        /// </summary>
        public InteractableObject chargeObj;

        protected override void Awake()
        {

            base.Awake();
        }

        /// <summary>
        /// The piece is kept in temporaryUpgradeBuildingPiece until its build completes, and its
        /// socket is removed while it is being built.
        /// </summary>
        public void onUpgrade(BuildingPiece piece)
        {
            piece.GetComponent<BuildStepByStep>().OnBuildComplete += onBuildComplete;
            temporaryUpgradeBuildingPiece = piece;
            Socket socket = piece.transform.Find("Socket").GetComponent<Socket>();

            piece.removeSocket(socket);
        }
        public virtual void onBuildComplete()
        {
            panelSwitch.enablePageManager();
            Transform towardsTransform = temporaryUpgradeBuildingPiece.transform.Find("BuildTarget/In");
            Socket[] socketFound;
            Socket[] socketTowardsFound;
            BoxCollider boxCol;

            // Each found socket adds one entry to pluggedDragCable, the panel sprites and names,
            // valueGained and valueInput, keeping all of them index-aligned with inHub's sockets.
            socketFound = towardsTransform.GetComponentsInChildren<Socket>();
            inHub.sockets.AddRange(socketFound);
            inHub.plugs.AddRange(towardsTransform.GetComponentsInChildren<BasePlugSocket>());
            for (int i = 0; i < socketFound.Length; i++)
            {
                inHub.pluggedDragCable.Add(null);
                panelSwitch.InputSprites.Add(dataStorage.powerDefaultTabletIcon);
                panelSwitch.OutputSprites.Add(dataStorage.powerDefaultTabletIcon);
                panelSwitch.InDeviceNames.Add(dataStorage.getDefaultInputDeviceName());
                valueGained.Add(0);
                valueInput.Add(0);
            }
            // Reparenting moves the new input sockets under the in hub.
            towardsTransform.parent = inHub.transform;


            towardsTransform = temporaryUpgradeBuildingPiece.transform.Find("BuildTarget/Out");
            socketTowardsFound = towardsTransform.GetComponentsInChildren<Socket>();
            outHub.sockets.AddRange(socketTowardsFound);
            outHub.plugs.AddRange(towardsTransform.GetComponentsInChildren<BasePlugSocket>());
            for (int i = 0; i < socketTowardsFound.Length; i++)
            {
                outHub.pluggedDragCable.Add(null);
                // valueDistribution grows together with outHub's sockets and is what onSave
                // stores.
                valueDistribution.Add(0);
            }
            
            foreach (var plugMechanism in towardsTransform.GetComponentsInChildren<BasePlugSocket>())
            {
                plugMechanism.InteractableUse = chargeObj;
            }
                towardsTransform.parent = outHub.transform;

            // upgradesCount is incremented only at the end. With a limit of 3, the first and
            // second upgrades re-offer a socket (1<3, 2<3) and the third does not (3<3).
            if (upgradesCount + 1 < upgradesLimit)
            {
                Socket socket = temporaryUpgradeBuildingPiece.transform.Find("Socket").GetComponent<Socket>();
                GetComponent<BuildingPiece>().Sockets.Add(socket);
                socket.DoAfterBuilding.AddListener(onUpgrade);
                socket.Piece = GetComponent<BuildingPiece>();
            }
            
            // Lengthens the collider by 2 along z and moves its center back by 1. The positive-z
            // face stays put and the box grows only toward negative z: (c-1)+(s+2)/2 equals c+s/2.
            boxCol = GetComponent<BoxCollider>();
            boxCol.center = new Vector3(boxCol.center.x, boxCol.center.y, boxCol.center.z - 1);
            boxCol.size = new Vector3(boxCol.size.x, boxCol.size.y, boxCol.size.z + 2);
            // Unsubscribing makes each piece trigger this handler only once.
            temporaryUpgradeBuildingPiece.GetComponent<BuildStepByStep>().OnBuildComplete -= onBuildComplete;
            upgradesCount++;
        }

        public void clearKWGained()
        {
            for (int i = 0; i < valueGained.Count; i++)
            {
                valueGained[i] = 0;
            }
        }

        /// <summary>
        /// Copies the gained values into the inputs index by index; both lists grow together in
        /// onBuildComplete.
        /// </summary>
        public void setKWInFromGained()
        {
            for (int i = 0; i < valueInput.Count; i++)
            {
                valueInput[i] = valueGained[i];
            }
            panelSwitch.updateInValue();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void onSave()
        {
            // Only the output distribution is saved, under a key that ends with the building's ID.
            ES2.Save<PowerSwitchES2>(new PowerSwitchES2(valueDistribution.ToArray()), "BuildingSpecificData?tag=ElecSubsContainer" + vitals.BuildingPiece.ID.ToString());
        }
    }

}
