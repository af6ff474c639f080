/*
 * Status-field effect that deals a fixed amount of damage (1 unless set in the inspector) to the
 * target's entity, naming itself as the source.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Records;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.StatusFields.Effects {
    
    public class ReduceHealthEffect : StatusFieldEffect, IDamageDealer {
        [SerializeField]
        private int damage = 1;
        
        /// <summary>
        /// The GameObject's name is the name recorded for this damage source.
        /// </summary>
        public string damageDealerName => gameObject.name;

        public override async Task Apply(Avatar target) {
            await target.entity.Damage(damage, this);
        }
    }
    
}
