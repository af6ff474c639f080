/*
 * Tile modifier that draws an overlay and burn particles on its part. Unless it is a redirect
 * entity, it also hooks regrowth attempts of adjacent breakable tiles and removes itself when the
 * part dies. Each hooked regrowth attempt plays particles and a sound at that tile, then returns
 * false after 0.125 seconds. StopEvents undoes the subscriptions that StartEvents made.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Tile = BeastBreaker.Beasts.Tiles.Tile;

namespace BeastBreaker.Battle.Essences {
	public class ScorchedEssenceEffect : TileModifier {
		[EventRef, SerializeField] private string stopRegrowthSound;
		[SerializeField] private MeshGenerator meshGenerator;
		[SerializeField] private PrefabPool burnParticlesPool;

		/// <summary>
		/// Pairs each adjacent tile with the delegate subscribed to its onTryRegrow, so StopEvents
		/// can unsubscribe exactly that delegate.
		/// </summary>
		private readonly List<(Tile tile, Func<Task<bool>> func)> adjacentTiles = new();
		
		protected override void StartEvents() {
			CreateOverlay(meshGenerator);
			
			if (!isRedirectEntity) {
				beastPart.entity.onDie += OnPartDie;
			
				// Set up blockade events
				foreach (var tile in beastPart.beast.tileAdjacencyMatrix.GetAdjacentTiles(beastPart.tile)) {
					if (tile.TryGetComponent<BeastBreakable>(out var breakable)) {
						breakable.onTryRegrow += OnAdjacentTileTryRegrow;
					
						adjacentTiles.Add(( tile, OnAdjacentTileTryRegrow ));
					
						Task<bool> OnAdjacentTileTryRegrow() => this.OnAdjacentTileTryRegrow(tile.GetCenter());
					}
				}	
			}

			
			SpawnParticles(beastPart.tile.GetCenter());
		}
		protected override void StopEvents() {
			// Returns early when the part or beast is gone, or for redirect entities, which
			// subscribed to nothing in StartEvents.
			if (beastPart == null || beastPart.beast == null || isRedirectEntity) return; // nothing to do
			
			beastPart.entity.onDie -= OnPartDie;
			
			foreach (var tile in adjacentTiles) {
				if (tile.tile.TryGetComponent<BeastBreakable>(out var breakable)) {
					breakable.onTryRegrow -= tile.func;
				}
			}
			
			adjacentTiles.Clear();
		}
		private void SpawnParticles(Vector3 position) {
			var particles = burnParticlesPool.Spawn<ParticleEffect>();
			particles.transform.position = position;
			particles.Play();

			particles.onFinish += OnFinish;

			return;

			void OnFinish() {
				// Clearing onFinish drops this handler before the effect goes back to the pool.
				particles.onFinish = null;
				
				burnParticlesPool.Despawn(particles);
			}
		}
		private async Task<bool> OnAdjacentTileTryRegrow(Vector2 position) {
			SpawnParticles(position);
			SoundController.I.PlayOneShot(stopRegrowthSound);

			await Await.Seconds(0.125f);
			
			return false;
		}
		private async Task OnPartDie(DeathRecord record) {
			beastPart.RemoveTileModifier(this);
		}
	}
}
