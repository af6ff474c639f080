/*
 * Status-field effect that shows a cyan "-N Charge!" stamp at the target, then awaits removing N
 * charge (5 unless set in the inspector).
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.StatusFields.Effects {
    
    public class ReduceChargeEffect : StatusFieldEffect {
        [SerializeField]
        private int amount = 5;
        
        public override async Task Apply(Avatar target) {
            // The stamp is shown before the loss and uses the configured amount, not the amount
            // actually lost, and is kept inside the arena bounds.
            SingletonManager<VoStampManager>.I.Stamp($"-{amount} Charge!", Color.cyan, target.transform.position, VisualSettings.I.genericStamp, restrictBounds: FightManager.I.arena.bounds);
            await target.charge.Lose(amount);
        }
    }
    
}
