/*
 * Completes only after duration seconds, 0.1 by default, have passed via UnityAsync's
 * Await.Seconds, so an awaiting caller pauses that long.
 */
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class WaitEffect : UniversalPlayerAbilityEffect
    {
        //
        //  Inspector Vars
        //
        
        public float duration = 0.1f;
        
        // 
        //  Overrides
        // 

        protected override async Task Execute()
        {
	        await Await.Seconds(duration);
        }
    }
}
