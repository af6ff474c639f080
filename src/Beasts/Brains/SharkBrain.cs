/*
 * Holds the shark's tile lists, trigger areas and core entities, and tracks which tile triggered
 * its last attack. After setup, a Chomp, Slash or Swipe state records the current tile as that
 * trigger tile. Just before resolving, the record is cleared, so it lasts only from setup to
 * resolve within one turn.
 */
using System.Collections.Generic;
using Galnefen;

using UnityEngine;
using DG.Tweening;
using Galnefen.Numbers;

using BeastBreaker.Entities.Enemies;
using BeastBreaker.Utils;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;

using BeastBreaker.Movement;
using BeastBreaker.Parts;
using BeastBreaker.Battle.Projectiles;


namespace BeastBreaker.Beasts.Brains{
    public class SharkBrain : BeastBrain
    {
        [Header("Triggers")]
        public List<Tile> possibleChompTriggerTiles;
        public List<Tile> possibleSlashTriggerTiles;
        public List<Tile> possibleSwipeTriggerTiles;

        [Header("TriggerAreas")]
        public TriggerArea topTri;
        public TriggerArea rightTri;
        public TriggerArea bottomTri;
        public TriggerArea leftTri;

        [Header("Cores")]
        public Entity finCore;
        public Entity tailCore;

        Tile lastTriggerTile;
        private Tile tile;
        AttackState attackState;
        protected override void OnPreSetup()
        {
            
        }
        protected override void OnPostSetup()
        {
            // Only these three states record a trigger tile; None and Charge leave the previous
            // value in place.
            if(attackState == AttackState.Chomp)
            {
                lastTriggerTile = tile;
            }
            if(attackState == AttackState.Slash)
            {
                lastTriggerTile = tile;
            }
            if(attackState == AttackState.Swipe)
            {
                lastTriggerTile = tile;
            }
        }
        protected override void OnPreResolve()
        {
            // Clearing at the start of resolve means nothing read after this point can see the
            // previous turn's trigger tile.
            if(lastTriggerTile != null)
            {
                lastTriggerTile = null;
            }
        }

        protected override void OnPostResolve()
        {
            
        }

        /// <summary>
        /// Underlying values run from 0 to 4, and None is the default for the field above.
        /// </summary>
        enum AttackState
        {
            None = 0,
            Chomp = 1,
            Slash = 2,
            Swipe = 3,
            Charge = 4,
        }
    }
}
