using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
    /// <summary>
    /// Moves a projectile that hit the arena edge to the opposite side, keeping its pre-impact
    /// heading.
    /// </summary>
    public class WrapArenaEffect : PlayerAbilityEffect, IProjectileImpact
    {
        //
        //  Private Const
        //
        
        private const float LOOKAHEAD_DIST = 500;

        // 
        //  Overrides
        // 

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
	        // Project forward dir
	        projectile.moveDir = impact.preImpactDir;
            
	        // Get the arena
	        var arena = FightManager.I.arena;

	        // Look ahead along the forward direction to see which arena bounds it would cross,
	        // and flip the position on those axes
	        var pos = (Vector2)projectile.transform.position;
	        // Only decides which axes cross the bounds; dest itself is never used as the new
	        // position.
	        var dest = pos + projectile.moveDir * LOOKAHEAD_DIST;

	        // Horizontal wrap occurred
	        if (dest.x > arena.right || dest.x < arena.left)
	        {
		        // Mirroring through zero assumes the arena is centred on the origin. For example,
		        // x = 4.8 becomes -4.8.
		        pos.x *= -1; // If so, we need to flip that positional axis
	        }
            
	        // Vertical wrap occurred
	        if (dest.y > arena.top || dest.y < arena.bottom)
	        {
		        pos.y *= -1; // If so, we need to flip that positional axis
	        }
	        
	        // Set position
	        projectile.transform.position = pos;
        }
    }
}
