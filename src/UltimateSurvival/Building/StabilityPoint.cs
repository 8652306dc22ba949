/*
 * Defines one support probe for a building piece: a ray from a local offset along a local
 * direction for a set distance, which counts as stable when it hits a collider not belonging to
 * that piece.
 */
using System;
using DuloGames.UI;
using Mirror;
using Evlemex.OpenCoop;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvivalMod;
using UnityEngine;


namespace UltimateSurvival.Building
{
    #region Structural Integrity

    [Serializable]
    public class StabilityPoint
    {
        [SerializeField] string m_Name;

        [SerializeField] Vector3 m_Position; // Local position offset
        [SerializeField] Vector3 m_Direction = Vector3.down;
        [SerializeField, Clamp(0, 10)] float m_Distance = 0.2f;

        public StabilityPoint GetClone()
        {
            return (StabilityPoint)MemberwiseClone();
        }

        public bool IsStable(BuildingPiece piece, LayerMask mask)
        {
            // Offset and direction pass through the piece's transform, so they follow its rotation
            // and scale; results go into a shared hit buffer.
            int hits = Physics.RaycastNonAlloc(piece.transform.position + piece.transform.TransformVector(m_Position), piece.transform.TransformDirection(m_Direction), GameControllerSecond.MemoryBuffer.RaycastHit, m_Distance, mask, QueryTriggerInteraction.Ignore);
            for(int i = 0; i < hits; i++)
            {
                // Hits on the piece's own colliders are skipped, since a piece cannot support
                // itself.
                if(!piece.HasCollider(GameControllerSecond.MemoryBuffer.RaycastHit[i].collider)) // If this is not one of the pieces colliders
                    return true;
            }

            return false;
        }

        
        public void OnDrawGizmosSelected(BuildingPiece piece)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawRay(piece.transform.position + piece.transform.TransformVector(m_Position), piece.transform.TransformDirection(m_Direction).normalized * m_Distance);
        }
    }

    #endregion
}
