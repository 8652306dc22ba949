/*
 * Records a placed cable's node positions and transform, then later spawns a cable of a given
 * substance between two building-piece hubs along those positions. GetCablePositions copies the
 * node local positions and the cable's world position and rotation into serialized fields.
 * CreateAndConnectCable shifts the stored positions by globalOffset and hands them, with both hub
 * endpoints, to a CableConnectorCreator. An observer must be injected before creating, because its
 * handler is subscribed to the creator's spawn event.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    public class CableCreatorReferences : MonoBehaviour
    {
        [SerializeField]
        private SubstanceType substanceType;
        [SerializeField]
        private BuildingPiece connectedPiece1;
        [SerializeField]
        private GameObject connectedPieceHub1;
        [SerializeField]
        private int connectedPieceSocketNumber1;
        [SerializeField]
        private BuildingPiece connectedPiece2;
        [SerializeField]
        private GameObject connectedPieceHub2;
        [SerializeField]
        private int connectedPieceSocketNumber2;
        [SerializeField]
        protected BuildingCable cable;
        [SerializeField]
        protected List<Vector3> cablePosition = new List<Vector3>();
        [SerializeField]
        protected Vector3 cableOffset;
        [SerializeField]
        protected Quaternion cableOffsetRotation;
        public Evlemex.OccupyMars.Scripts.CableSystem.IObjectSpawnObserver ObjectSpawnObserver;
        [SerializeField]
        protected Vector3 globalOffset = new Vector3();
        /// <summary>
        /// Appends to the existing list without clearing it, so each call adds another full set of
        /// node positions.
        /// </summary>
        public void GetCablePositions()
        {
            foreach (var cableNode in cable.Cable.CableNodes)
            {
                cablePosition.Add(cableNode.LocalPosition);
            }
            cableOffset = cable.transform.position;
            cableOffsetRotation = cable.transform.rotation;
        }

        public void InjectTutorialDisposer(Evlemex.OccupyMars.Scripts.CableSystem.IObjectSpawnObserver objectSpawnObserver)
        {
            ObjectSpawnObserver = objectSpawnObserver;
        }

        public void CreateAndConnectCable()
        {
            // The offset is written back into the stored list, so repeated calls accumulate: with
            // globalOffset (0,1,0), two calls raise every node by 2.
            for (int i = 0; i < cablePosition.Count; i++)
            {
                cablePosition[i] += globalOffset;
            }

            BuildingCable spawnedCable;
            CableConnectorCreator cableConnectorCreator = new CableConnectorCreator();
            // The observer is subscribed only for this one creation and removed right after, so it
            // is notified of this cable's spawn alone.
            cableConnectorCreator.OnCableSpawned += ObjectSpawnObserver.OnObjectSpawned;
            // Hubs are identified by their GameObject name plus socket number on each connected
            // piece.
            cableConnectorCreator.createCable(
                substanceType,
                new CableConnectorCreator.ConnectedHubs(connectedPiece1, connectedPieceHub1.name, connectedPieceSocketNumber1),
                new CableConnectorCreator.ConnectedHubs(connectedPiece2, connectedPieceHub2.name, connectedPieceSocketNumber2),
                cablePosition, out spawnedCable, new Vector3(0, 0, 0), cableOffset, cableOffsetRotation, true);
            cableConnectorCreator.OnCableSpawned -= ObjectSpawnObserver.OnObjectSpawned;
        }
    }
}
