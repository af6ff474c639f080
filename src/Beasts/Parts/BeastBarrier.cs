/*
 * Makes a beast part that cannot take damage and that shows or hides its tile with collision
 * switched on or off to match. A hidden barrier blocks nothing and a shown one blocks again.
 */
using Galnefen;
using UnityEngine;
using BeastBreaker.Arenas;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Records;
using DG.Tweening;

namespace BeastBreaker.Beasts.Parts{
    [DisallowMultipleComponent]
    public class BeastBarrier : BeastPart{
        protected override GameLayer layer => GameLayer.BeastBarrier;

        protected override string tag => "BeastBarrier";

        protected override void Awake()
        {
            base.Awake();
            // Set after base.Awake so that the entity reference the base class prepares is in
            // place.
            entity.isInvulnerable = true;
        }

        void OnDestroy(){
            
        }

        public void Hide(){
            // Visibility and collision are toggled together so that a hidden barrier cannot still
            // be hit.
            tile.Hide();
            tile.DisableCollision();
        }

        public void Show(){
            tile.Show();
            tile.EnableCollision();
        }
    }
}
