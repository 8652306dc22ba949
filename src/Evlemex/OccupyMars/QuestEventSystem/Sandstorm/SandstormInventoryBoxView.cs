/*
 * Wraps the components of a sandstorm supply box. It generates the box's loot, turns the box into
 * a free physics body by adding a rigidbody and pushing it, removes its building, vitals, monitor
 * and container components, or marks it as built. The box's ID is taken from its building piece.
 */
using JetBrains.Annotations;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm
{
    public class SandstormInventoryBoxView : MonoBehaviour
    {
        [field: SerializeField]
        public Monitor2 Monitor2 { get; private set; }
        [field: SerializeField]
        public BuildingPiece buildingPiece { get; private set; }
        [field: SerializeField]
        public PieceVitals pieceVitals { get; private set; }
        [SerializeField]
        ContainerData containerData;
        [SerializeField]
        Rigidbody rigidbody;
        [SerializeField]
        EventLootRandomizer LootRandomizer;
        public int ID => this.buildingPiece.ID;
        /// <summary>
        /// If the randomizer was not assigned in the inspector, it is looked up on the same
        /// GameObject the first time this is called.
        /// </summary>
        public void CreateLoot(bool isSimple)
        {
            if (LootRandomizer == null)
            {
                LootRandomizer = GetComponent<EventLootRandomizer>();
            }
            LootRandomizer.GenerateLoot(isSimple);
        }

        /// <summary>
        /// Gravity is off, so the box moves only under the forces that ApplyForce adds.
        /// </summary>
        public void CreateRigidbody()
        {
            rigidbody = gameObject.AddComponent<Rigidbody>();
            rigidbody.isKinematic = false;
            rigidbody.useGravity = false;
            rigidbody.mass = 1f;
        }

        /// <summary>
        /// onPieceDeath runs while the component still exists. Destroy then removes only that
        /// component, not the GameObject.
        /// </summary>
        public void DestroyBuildingPiece()
        {
            buildingPiece.onPieceDeath();
            Destroy(buildingPiece);
        }

        public void DestroyPieceVitals()
        {
            Destroy(pieceVitals);
        }

        public void DestroyMonitor()
        {
            Destroy(Monitor2);
        }

        public void DestroyContainerData()
        {
            Destroy(containerData);
        }

        /// <summary>
        /// Requires CreateRigidbody to have run first. One push goes along the box's own up axis,
        /// one along direction at the same strength, and a torque spins it about world forward.
        /// </summary>
        public void ApplyForce(float upwardForce, float torqueStrength, Vector3 direction)
        {
            rigidbody.AddForce(rigidbody.transform.up * upwardForce, ForceMode.Force);
            rigidbody.AddTorque(Vector3.forward * torqueStrength, ForceMode.Force);
            rigidbody.AddForce(direction * upwardForce, ForceMode.Force);
        }
        public void SetBuiltState()
        {
            buildingPiece.SetState(PieceState.Builded, false, false);
            pieceVitals.FinishBuild();
        }
    }
}
