/*
 * Ties a tile's visuals to its Entity's events: damage flashes the tile, death disables collision
 * and hides the tile after 0.05 seconds, and resurrection restores it. animId links the delayed
 * hide to the latest death, so a resurrection within the delay cancels it.
 */
using System;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Rendering
{
    [RequireComponent(typeof(Entity))]
    [RequireComponent(typeof(Tile))]
    [DisallowMultipleComponent]
    public class TileDamageEffect : MonoBehaviour
    {
        public Entity entity { get; private set; }
        public Tile tile { get; private set; }
        
        private DeathRecord death;
        private int animId;
        
        void Awake()
        {
            entity = GetComponent<Entity>();
            tile = GetComponent<Tile>();
            entity.onDamaged += OnDamaged;
            entity.onDie += OnDie;
            entity.onResurrect += OnResurrect;
        }

        void OnDestroy()
        {
            entity.onDamaged -= OnDamaged;
            entity.onDie -= OnDie;
            entity.onResurrect -= OnResurrect;
        }
        
        private void OnDamaged(DamageRecord damage)
        {
            // A half-transparent white flash lasting 0.2 seconds.
            tile.Flash(Color.white.Alpha(0.5f), 0.2f);
        }
        
        private async void OnDie(DeathRecord death)
        {
            this.death = death;
            
            tile.DisableCollision();
            
            animId++;
            int id = animId;

            await Await.Seconds(0.05f);

            if (id == animId)
            {
                tile.Hide();

                // A self-inflicted death only hides the tile; any other also spawns an after-image
                // and shatter fragments from the death's damage record, which may be null.
                if (death.attacker != entity)
                {
                    TileAfterImage.SpawnAfterImage(tile);
                    ShatteredTileFragment.ShatterTile(tile, death.damageRecord);
                }
            }
        }
        
        private void OnResurrect()
        {
            tile.EnableCollision();
            tile.Show();
            animId++;
        }
    }
}
