/*
 * Status-field effect that awaits removing a fixed number of actions (1 unless set in the
 * inspector) from the target.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.StatusFields.Effects {
    
    public class ReduceActionsEffect : StatusFieldEffect {
        [SerializeField]
        private int amount = 1;
        
        public override async Task Apply(Avatar target) {
            await target.actions.Lose(amount);
        }
    }
    
}
