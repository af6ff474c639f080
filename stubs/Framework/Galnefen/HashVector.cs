// Stand-in for the Galnefen framework's HashVector (framework not available here): a point usable as a hash key; two
// points are equal when they round to the same cell of the given size.
using System;
using UnityEngine;

namespace Galnefen
{
    public struct HashVector : IEquatable<HashVector>
    {
        public readonly Vector2 vector;
        private readonly long x;
        private readonly long y;

        public HashVector(Vector2 vector, float cellSize)
        {
            this.vector = vector;
            x = (long)Math.Round(vector.x / cellSize);
            y = (long)Math.Round(vector.y / cellSize);
        }

        public bool Equals(HashVector other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is HashVector other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y);
    }
}
