/*
 * Status-field effect that awaits removing a fixed amount of block (1 unless set in the inspector)
 * from the target's entity.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.StatusFields.Effects {
    public class ReduceBlockEffect : StatusFieldEffect {
        [SerializeField]
        private int amount = 1;
        
        public override async Task Apply(Avatar target) {
            await target.entity.block.Lose(amount);
        }
    }
}
