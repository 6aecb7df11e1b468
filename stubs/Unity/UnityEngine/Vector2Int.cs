// Stand-in for Unity's Vector2Int (UnityEngine); not the engine.
using System;

namespace UnityEngine
{
    public struct Vector2Int
    {
        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int x { get; set; }

        public int y { get; set; }

        public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;

        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);

        public override bool Equals(object other) => other is Vector2Int vector && this == vector;

        /// <summary>
        /// Seeded per process, so the hash changes between runs, unlike Unity's.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);

        public override string ToString() => "(" + x + ", " + y + ")";
    }
}
