// Stand-in for the MapMagic terrain generator asset: the generator object, its graph, settings and tile pool (no terrain is built).
using System;
using System.Collections.Generic;
using System.Linq;
using Den.Tools;
using MapMagic.Terrains;
using UnityEngine;

namespace MapMagic.Core
{
    /// <summary>The graph a generator runs; here it holds the seeded noise the game sets.</summary>
    [Serializable]
    public class Graph
    {
        public Noise random = new Noise(12345, 32768);
    }

    /// <summary>Terrain settings MapMagic passes to every tile's terrain.</summary>
    [Serializable]
    public class TerrainSettings
    {
        public float pixelError = 1f;
        public Material material;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
    }

    /// <summary>
    /// The generator. When enabled it keeps a tile under the first camera (tiles are child objects with a
    /// TerrainTile); a tile asked to generate finishes in the next Update and OnTileGenerate is raised for it.
    /// </summary>
    public class MapMagicObject : MonoBehaviour
    {
        public Graph graph = new Graph();
        public TerrainSettings terrainSettings = new TerrainSettings();
        public TerrainSettings appliedTerrainSettings { get; private set; }
        public int TesselationpixelError = 16;
        public int appliedTesselationPixelError { get; private set; }
        public float tileSize = 1000f;
        public bool instantGenerate;
        public bool guiInfiniteTerrains;
        public bool SonarMaterialOn { get; private set; }
        public bool MinimapMaterialOn { get; private set; }
        public TilesPool tiles;

        public event Action<TerrainTile> OnTileGenerate;

        public MapMagicObject() { tiles = new TilesPool(this); }

        public void ApplyTerrainSettings()
        {
            appliedTerrainSettings = new TerrainSettings { pixelError = terrainSettings.pixelError };
            appliedTesselationPixelError = TesselationpixelError;
        }

        public void ChangeSonarMaterial(bool on) => SonarMaterialOn = on;
        public void ChangeMinimapMaterial(bool on) => MinimapMaterialOn = on;

        /// <summary>Regenerates every tile (with the current graph).</summary>
        public void Refresh()
        {
            foreach (TerrainTile t in tiles.All()) t.IsGenerating = true;
        }

        public bool IsGenerating() => tiles.All().Any(t => t.IsGenerating);

        void Update()
        {
            Coord current = tiles.GetCurrentCord();
            if (tiles.Get(current) == null) tiles.Create(current);
            foreach (TerrainTile t in tiles.All().Where(t => t.IsGenerating).ToArray())
            {
                t.IsGenerating = false;
                OnTileGenerate?.Invoke(t);
            }
        }
    }
}

namespace MapMagic.Terrains
{
    using MapMagic.Core;

    /// <summary>One generated terrain tile; fires OnTileDestroyed when it goes away.</summary>
    public class TerrainTile : MonoBehaviour
    {
        public Coord coord;
        public bool IsGenerating { get; set; }
        public UnityEngine.Events.UnityEvent OnTileDestroyed = new UnityEngine.Events.UnityEvent();
        /// <summary>The objects the game placed on this tile (its landmark signs).</summary>
        public ObjectsPool objectsPool = new ObjectsPool();

        void OnDestroy() => OnTileDestroyed.Invoke();
    }

    /// <summary>What the game placed on a tile: the signs of its landmarks.</summary>
    public class ObjectsPool
    {
        public System.Collections.Generic.List<Evlemex.OccupyMars.QuestEventSystem.Sign> SignNames = new System.Collections.Generic.List<Evlemex.OccupyMars.QuestEventSystem.Sign>();
    }

    /// <summary>The generator's tiles, by coordinate.</summary>
    public class TilesPool
    {
        readonly MapMagicObject m_Owner;
        readonly Dictionary<Coord, TerrainTile> m_Tiles = new Dictionary<Coord, TerrainTile>();

        public TilesPool(MapMagicObject owner) { m_Owner = owner; }

        IEnumerable<TerrainTile> Live() => m_Tiles.Values.Where(t => t != null);

        public IEnumerable<TerrainTile> Tiles() => Live().Where(t => t.gameObject.activeSelf).ToArray();
        public IEnumerable<TerrainTile> All() => Live().ToArray();
        public TerrainTile Get(Coord coord) => m_Tiles.TryGetValue(coord, out TerrainTile t) && t != null ? t : null;

        internal TerrainTile Create(Coord coord)
        {
            var go = new GameObject($"Tile {coord}");
            go.transform.SetParent(m_Owner.transform, false);
            go.transform.localPosition = new Vector3(coord.x * m_Owner.tileSize, 0f, coord.z * m_Owner.tileSize);
            TerrainTile tile = go.AddComponent<TerrainTile>();
            tile.coord = coord;
            tile.IsGenerating = true;
            m_Tiles[coord] = tile;
            return tile;
        }

        /// <summary>Coordinate of the tile under the first camera (the origin tile when there is none).</summary>
        public Coord GetCurrentCord()
        {
            Camera cam = UnityEngine.Object.FindObjectOfType<Camera>();
            if (cam == null) return new Coord(0, 0);
            Vector3 p = cam.transform.position - m_Owner.transform.position;
            return new Coord(Mathf.FloorToInt(p.x / m_Owner.tileSize), Mathf.FloorToInt(p.z / m_Owner.tileSize));
        }

        /// <summary>The tile nearest the current coordinate.</summary>
        public TerrainTile Closest()
        {
            Coord c = GetCurrentCord();
            return Live().OrderBy(t => (t.coord.x - c.x) * (t.coord.x - c.x) + (t.coord.z - c.z) * (t.coord.z - c.z)).FirstOrDefault();
        }
    }
}
