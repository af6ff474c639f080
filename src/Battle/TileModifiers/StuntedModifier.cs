/*
 * Stops the tiles next to this one from regrowing. Each adjacent tile with a BeastBreakable gets
 * an onTryRegrow handler that plays particles and a sound, waits briefly and returns false.
 * StopEvents removes those handlers, and the modifier removes itself when its part dies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Prevents adjacent tiles from regrowing.
    /// </summary>
    public class StuntedModifier : TileModifier
    {
        [FMODUnity.EventRef]
        [SerializeField] string stopRegrowthSound;
        
        [SerializeField] MeshGenerator meshGenerator;
        
        [SerializeField] PrefabPool particlesPool;

        /// <summary>
        /// Each adjacent tile is stored with the exact delegate added to it. A fresh lambda would
        /// not equal the stored one, so StopEvents could not unsubscribe it without this list.
        /// </summary>
        readonly List<(Tile, System.Func<Task<bool>>)> adjacentTiles = new ();
        
        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);

            if (!isRedirectEntity)
            {
                beastPart.entity.onDie += OnPartDie;

                // Get adjacent tiles
                foreach (var adjacentTile in beastPart.beast.tileAdjacencyMatrix.GetAdjacentTiles(beastPart.tile))
                {
                    // Adjacent tiles without a BeastBreakable are skipped and never stored.
                    if (adjacentTile.TryGetComponent<BeastBreakable>(out var adjacentBreakable))
                    {
                        // The loop variable is captured per iteration, so each handler spawns
                        // particles at its own tile.
                        System.Func<Task<bool>> onTryRegrow = () => OnAdjacentTileTryRegrow(adjacentTile.GetCenter());
                        adjacentBreakable.onTryRegrow += onTryRegrow;
                    
                        // Keep a reference to the action
                        adjacentTiles.Add((adjacentTile, onTryRegrow));
                    }
                }
            }

            // Outside the redirect check, so start particles play for redirect entities too.
            SpawnParticles(beastPart.tile.GetCenter());
        }

        protected override void StopEvents()
        {
            if (beastPart == null || beastPart.beast == null || isRedirectEntity)
                return;

            beastPart.entity.onDie -= OnPartDie;
            
            // Remove all regrow hooks
            foreach (var adjacentTile in adjacentTiles)
            {
                // Tiles whose BeastBreakable is gone by now keep their handler, but the list is
                // still cleared.
                if (adjacentTile.Item1.TryGetComponent<BeastBreakable>(out var adjacentBreakable))
                {
                    adjacentBreakable.onTryRegrow -= adjacentTile.Item2;
                }
            }
            
            // Clear the list
            adjacentTiles.Clear();
        }
        
        void SpawnParticles(Vector3 position)
        {
            var particles = particlesPool.Spawn<ParticleEffect>();
            particles.transform.position = position;
            particles.Play();
            
            // Clearing onFinish before despawning keeps this callback off the pooled instance when
            // it is reused.
            particles.onFinish += () =>
            {
                particles.onFinish = null;
                particlesPool.Despawn(particles);
            };
        }
        
        /// <summary>
        /// The Vector2 center converts to a Vector3 with z 0 for the particles. A caller that
        /// awaits onTryRegrow also waits the 0.125 seconds before getting false.
        /// </summary>
        async Task<bool> OnAdjacentTileTryRegrow(Vector2 position)
        {
            SpawnParticles(position);
            
            SoundController.I.PlayOneShot(stopRegrowthSound);
            
            await Await.Seconds(.125f);

            return false;
        }
        
        async Task OnPartDie(DeathRecord record)
        {
            beastPart.RemoveTileModifier(this);
        }
    }
}
