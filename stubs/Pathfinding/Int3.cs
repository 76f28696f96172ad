// Stand-in for the A* Pathfinding Project: Int3, an integer point in millimetres (1 world unit = 1000), as node positions are stored.
using System;
using UnityEngine;

namespace Pathfinding
{
    [Serializable]
    public struct Int3 : IEquatable<Int3>
    {
        public const int Precision = 1000;
        public const float FloatPrecision = 1000f;
        public const float PrecisionFactor = 0.001f;

        public int x, y, z;

        public Int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public static Int3 zero => new Int3(0, 0, 0);

        public static explicit operator Int3(Vector3 v) =>
            new Int3(Mathf.RoundToInt(v.x * FloatPrecision), Mathf.RoundToInt(v.y * FloatPrecision), Mathf.RoundToInt(v.z * FloatPrecision));
        public static explicit operator Vector3(Int3 p) => new Vector3(p.x * PrecisionFactor, p.y * PrecisionFactor, p.z * PrecisionFactor);

        public static Int3 operator +(Int3 a, Int3 b) => new Int3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Int3 operator -(Int3 a, Int3 b) => new Int3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static bool operator ==(Int3 a, Int3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Int3 a, Int3 b) => !(a == b);

        public bool Equals(Int3 other) => this == other;
        public override bool Equals(object obj) => obj is Int3 o && this == o;
        /// <summary>
        /// HashCode.Combine is seeded per process, so hashes change between runs, unlike the A*
        /// Pathfinding Project's fixed formula over x, y and z.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }
}
