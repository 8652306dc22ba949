// Stand-in for Unity's terrain module (UnityEngine.TerrainModule): a terrain and its height map, kept as set; SampleHeight reads the kept heights.
using System;
using System.Linq;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        int m_Res = 33;
        Owned<float[,]> m_HeightsBox;
        float[,] m_Heights { get => m_HeightsBox.Of(this, () => new float[m_Res, m_Res], h => (float[,])h.Clone()); set { m_HeightsBox = default; m_HeightsBox.Of(this, () => value, h => h); } }
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int heightmapResolution
        {
            get => m_Res;
            // The value is only clamped to 33..4097 in this stub, while Unity also rounds it to a
            // power of two plus one.
            set { m_Res = Mathf.Clamp(value, 33, 4097); m_Heights = new float[m_Res, m_Res]; }
        }
        public int heightmapWidth => m_Res;
        public int heightmapHeight => m_Res;
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var r = new float[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) r[y, x] = m_Heights[yBase + y, xBase + x];
            return r;
        }
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    if (yBase + y < m_Res && xBase + x < m_Res) m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }
        /// <summary>Bilinear height at normalized coordinates (0..1), in world units.</summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (m_Res - 1), fy = Mathf.Clamp01(y) * (m_Res - 1);
            int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, m_Res - 1), y1 = Math.Min(y0 + 1, m_Res - 1);
            float tx = fx - x0, ty = fy - y0;
            float h = Mathf.Lerp(Mathf.Lerp(m_Heights[y0, x0], m_Heights[y0, x1], tx), Mathf.Lerp(m_Heights[y1, x0], m_Heights[y1, x1], tx), ty);
            return h * size.y;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public float heightmapPixelError { get; set; } = 5f;
        public Material materialTemplate { get; set; }
        public void Flush() { }
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            Vector3 local = worldPosition - transform.position, s = terrainData.size;
            return terrainData.GetInterpolatedHeight(s.x != 0 ? local.x / s.x : 0f, s.z != 0 ? local.z / s.z : 0f);
        }
    }

    public static class ColorUtility
    {
        static string Hex(float v) => ((byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255)).ToString("X2");
        public static string ToHtmlStringRGB(Color color) => Hex(color.r) + Hex(color.g) + Hex(color.b);
    }
}
