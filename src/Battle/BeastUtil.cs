/*
 * Finds the tiles of a beast that lie within a step range of one tile, using a breadth-first walk
 * over the beast's tile adjacency matrix. Tiles are yielded ring by ring, starting with the tile
 * itself.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using System.Collections.Generic;

namespace BeastBreaker.Battle
{
    public static class BeastUtil
    {
        public delegate bool TileFilter(Tile tile);

        /// <summary>
        /// The walk is lazy and runs only as it is enumerated. Inactive tiles and tiles the filter
        /// returns true for are neither yielded nor walked through. Example: range 0 yields only
        /// the tile, and range 1 adds its active, unfiltered neighbours.
        /// </summary>
        public static IEnumerable<Tile> GetAdjacentTiles(Beast beast, Tile tile, int range = 1, TileFilter filter = null)
        {
            Queue<Tile> next = new Queue<Tile>();
            HashSet<Tile> processed = new HashSet<Tile>();

            next.Enqueue(tile);
            // Tiles are marked when queued, so a tile next to two others in a ring is still
            // yielded only once.
            processed.Add(tile);

            TileAdjacencyMatrix adjMatrix = beast.tileAdjacencyMatrix;

            // Self is the only range 0 tile
            int setsProcessed = 0;
            // The walk also stops before reaching the range once a ring adds no new tiles.
            while (setsProcessed <= range && next.Count > 0)
            {
                Queue<Tile> current = next;
                next = new Queue<Tile>();

                while (current.Count > 0)
                {
                    Tile currentTile = current.Dequeue();
                    yield return currentTile;

                    foreach (Tile adjTile in adjMatrix.GetAdjacentTiles(currentTile))
                    {
                        if (processed.Contains(adjTile) || !adjTile.gameObject.activeInHierarchy)
                        {
                            continue;
                        }
                        if (filter?.Invoke(adjTile) == true)
                        {
                            continue;
                        }

                        next.Enqueue(adjTile);
                        processed.Add(adjTile);
                    }
                }

                setsProcessed++;
            }
        }
    }
}
