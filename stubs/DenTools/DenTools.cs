// Stand-in for Den.Tools (MapMagic's helper library): the seeded noise source and the tile coordinate.
namespace Den.Tools
{
    /// <summary>A seeded noise source; the graph keeps it and the seed is answered back.</summary>
    public class Noise
    {
        public int Seed { get; }
        public int PermutationCount { get; }

        public Noise(int seed, int permutationCount)
        {
            Seed = seed;
            PermutationCount = permutationCount;
        }
    }

    /// <summary>Integer tile coordinate on the x/z plane.</summary>
    public struct Coord : System.IEquatable<Coord>
    {
        public int x, z;
        public Coord(int x, int z) { this.x = x; this.z = z; }
        public bool Equals(Coord other) => x == other.x && z == other.z;
        public override bool Equals(object obj) => obj is Coord c && Equals(c);
        public override int GetHashCode() => x * 7919 + z;
        public static bool operator ==(Coord a, Coord b) => a.Equals(b);
        public static bool operator !=(Coord a, Coord b) => !a.Equals(b);
        public override string ToString() => $"({x},{z})";
    }
}
