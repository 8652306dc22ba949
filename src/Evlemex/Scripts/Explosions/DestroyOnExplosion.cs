/*
 * When an explosion reports a hit, replaces the object with a configured set of spawned objects
 * placed relative to its transform, then destroys it. In the editor, selecting the object draws a
 * preview of each spawn with the same position, rotation and scale math. The preview uses a mesh
 * found on the prefab, or a sphere when none is found.
 */
using Evlemex.OccupyMars.Explosions;
using System;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.Scripts.Explosions
{
    internal class DestroyOnExplosion : MonoBehaviour, IExplosionEffect
    {
        public virtual void OnExplosion(ExplosionEffect exp, Collider hit)
        {
            foreach (var item in instantiateOnExplosion)
            {
                // Entries with no prefab are skipped in both spawning and the preview.
                if(item.objectToInstantiate == null)
                    continue;
                Vector3 worldPos = GetWorldPosition(item.positionOffset);
                Quaternion worldRot = GetWorldRotation(item.rotationOffset);
                Vector3 worldScale = GetWorldScale(item.scaleOffset);
                var obj = Instantiate(item.objectToInstantiate, worldPos, worldRot);
                // Spawned objects have no parent, so the computed world scale is applied as
                // localScale.
                obj.transform.localScale = worldScale;
            }
            Destroy(this.gameObject);
        }

        private void OnDrawGizmosSelected()
        {
            foreach (var item in instantiateOnExplosion)
            {
                Mesh mesh = null;

                if (item.objectToInstantiate == null)
                    continue;

                // Tried in order, and the first hit wins: the root's MeshCollider, any child
                // MeshCollider, the root's MeshFilter, then any child MeshFilter.
                GetMeshIfNullBy(item.objectToInstantiate, (go) => { var meshCollider = go.GetComponent<MeshCollider>(); return meshCollider != null ? meshCollider.sharedMesh : null; }, ref mesh);
                GetMeshIfNullBy(item.objectToInstantiate, (go) => { var meshCollider = go.GetComponentInChildren<MeshCollider>(); return meshCollider != null ? meshCollider.sharedMesh : null; }, ref mesh);

                GetMeshIfNullBy(item.objectToInstantiate, (go) => { var meshFilter = go.GetComponent<MeshFilter>(); return meshFilter != null ? meshFilter.sharedMesh : null; }, ref mesh);
                GetMeshIfNullBy(item.objectToInstantiate, (go) => { var meshFilter = go.GetComponentInChildren<MeshFilter>(); return meshFilter != null ? meshFilter.sharedMesh : null; }, ref mesh);

                Vector3 worldPos = GetWorldPosition(item.positionOffset);
                Quaternion worldRot = GetWorldRotation(item.rotationOffset);
                Vector3 worldScale = GetWorldScale(item.scaleOffset);

                Color colorBackup = Gizmos.color;
                Gizmos.color = item.previewColor;

                // Without a mesh, an unscaled sphere of radius 1 marks the position.
                if (mesh != null)
                    Gizmos.DrawMesh(mesh, worldPos, worldRot, worldScale);
                else
                    Gizmos.DrawSphere(worldPos, 1f);

                // Restores the gizmo color so that the per-item color does not carry over to other
                // drawing.
                Gizmos.color = colorBackup;
            }
        }

        private void GetMeshIfNullBy(GameObject gameObject, Func<GameObject, Mesh> func, ref Mesh mesh)
        {
            if(mesh == null)
            {
                mesh = func.Invoke(gameObject);
            }
        }

        /// <summary>
        /// The offset is added in world axes without rotation: at (5,0,0), an offset of (0,1,0)
        /// gives (5,1,0). Rotation, by contrast, is applied in this object's local frame.
        /// </summary>
        protected Vector3 GetWorldPosition(Vector3 offsetFromTransform) => this.transform.position + offsetFromTransform;
        protected Quaternion GetWorldRotation(Quaternion rotationOffset) => this.transform.rotation * rotationOffset;
        /// <summary>
        /// Takes the component-wise product with lossyScale: (2,2,2) times (1,0.5,1) gives (2,1,2).
        /// </summary>
        protected Vector3 GetWorldScale(Vector3 scaleOffset) => new Vector3(this.transform.lossyScale.x * scaleOffset.x, this.transform.lossyScale.y * scaleOffset.y, this.transform.lossyScale.z * scaleOffset.z);

        [SerializeField] protected Instantiable[] instantiateOnExplosion = new Instantiable[0];

        [Serializable]
        protected class Instantiable
        {
            public GameObject objectToInstantiate;
            public Vector3 positionOffset = Vector3.zero;
            public Quaternion rotationOffset = Quaternion.identity;
            public Vector3 scaleOffset = Vector3.one;
            public Color previewColor = new Color(1f, 1f, 1f, 0.5f);
        }
    }
}
