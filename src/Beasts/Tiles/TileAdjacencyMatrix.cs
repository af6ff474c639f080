using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    // Which tiles of a beast touch each other, filled in when the beast is authored. Adjacency is
    // two-way: a pair listed under either tile counts for both.
    public class TileAdjacencyMatrix : MonoBehaviour
    {
        [Serializable]
        public class TileAdjacency
        {
            public Tile tile;
            public List<Tile> adjacentTiles = new List<Tile>();
        }

        public List<TileAdjacency> adjacencies = new List<TileAdjacency>();

        // Each neighbour once, in the order listed; the tile itself is never included.
        public IEnumerable<Tile> GetAdjacentTiles(Tile tile)
        {
            List<Tile> result = new List<Tile>();
            if (tile == null)
            {
                return result;
            }
            foreach (TileAdjacency adjacency in adjacencies)
            {
                if (adjacency == null || adjacency.tile == null)
                {
                    continue;
                }
                if (adjacency.tile == tile)
                {
                    foreach (Tile other in adjacency.adjacentTiles)
                    {
                        if (other != null && other != tile && !result.Contains(other))
                        {
                            result.Add(other);
                        }
                    }
                }
                else if (adjacency.adjacentTiles.Contains(tile) && !result.Contains(adjacency.tile))
                {
                    result.Add(adjacency.tile);
                }
            }
            return result;
        }
    }
}
