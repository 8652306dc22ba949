using MapMagic.Terrains;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    /// <summary>
    /// Scene side of a terrain-spawned object. It lives and dies with its terrain tile, while its
    /// TerrainSpawnedObjectNotMono record keeps the state between spawns.
    /// </summary>
    public class TerrainSpawnedObject : MonoBehaviour
    {
        public bool IsActive => terrainSpawnedObjectNotMono != null && terrainSpawnedObjectNotMono.IsActive;

        public TerrainSpawnedObjectNotMono TerrainSpawnedObjectNotMono { get => terrainSpawnedObjectNotMono; set => terrainSpawnedObjectNotMono = value; }

        /// <summary>
        /// When the tile goes away, the record receives the object's current values first, and only
        /// then is the listener removed.
        /// </summary>
        protected virtual void OnDestroyTile()
        {
            if (terrainSpawnedObjectNotMono != null)
            {
                terrainSpawnedObjectNotMono.UpdateValueOnDestroy();
            }
            if (terrainTile)
            {
                terrainTile.OnTileDestroyed.RemoveListener(OnDestroyTile);
            }
            terrainTile = null;
        }

        public virtual void Init()
        {
        }

        public virtual void LateInit()
        {
        }

        /// <summary>
        /// A TerrainTile is expected among the parents. Init runs before the tile listener is
        /// added.
        /// </summary>
        protected virtual void Start()
        {
            terrainTile = GetComponentInParent<TerrainTile>();
            Init();
            terrainTile.OnTileDestroyed.AddListener(OnDestroyTile);

        }

        /// <summary>
        /// Covers objects destroyed without their tile being destroyed, so the tile keeps no
        /// listener to a dead object.
        /// </summary>
        private void OnDestroy()
        {
            if (terrainTile)
            {
                terrainTile.OnTileDestroyed.RemoveListener(OnDestroyTile);
            }
        }

        public virtual float GetMaxRange()
        {
            return 0f;
        }

        protected TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono;
        protected TerrainTile terrainTile;
    }
}
