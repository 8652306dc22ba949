/*
 * Holds grid cells X and Y plus a world position, copied from StandardCords.Cords, with value
 * equality. The parameterless constructor leaves both cells at zero and the position at the zero
 * vector.
 */
namespace UltimateSurvival
{
using Evlemex.OccupyMars.Scripts.Shared.Interfaces;
using System.Collections.Generic;
using UnityEngine;
    public class CordsES2
    {

        public int X, Y;
        public Vector3 position;

        public CordsES2()
        {
        }
        public CordsES2(StandardCords.Cords cords)
        {
            this.X = cords.x;
            this.Y = cords.y;
            this.position = cords.position;

        }


        /// <summary>
        /// Compares the position with Vector3.Equals, which is exact. The == operator below uses
        /// Unity's Vector3 ==, which accepts nearly equal vectors, so the two can disagree on
        /// positions a tiny distance apart.
        /// </summary>
        public override bool Equals(object obj)
        {
            var es2 = obj as CordsES2;
            return es2 != null &&
                   X == es2.X &&
                   Y == es2.Y &&
                   position.Equals(es2.position);
        }

        /// <summary>
        /// Mixes X, Y and the position, so exactly equal instances hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1578509867;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Vector3>.Default.GetHashCode(position);
            return hashCode;
        }

        public static bool operator ==(CordsES2 a, CordsES2 b)
        {
            // Two nulls are equal; one null against a non-null is not equal.
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
         return   a.X==b.X && a.Y == b.Y && a.position == b.position;
        }

        public static bool operator !=(CordsES2 a, CordsES2 b)
        {
            if (ReferenceEquals(a, b)) return false;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return true;
            return a.X != b.X || a.Y != b.Y || a.position != b.position;
        }
    }
}
