/*
 * Ability that lives under a Consumable: when the avatar's ability ends, it marks that consumable
 * as used this turn and spends one of its uses.
 */
using UnityEngine;
using BeastBreaker.Battle.Consumables;

namespace BeastBreaker.Player.Ability
{
    public class ConsumableAbility : PlayerAbility
    {
        private Consumable consumable;
        
        private void Awake()
        {
            // A Consumable must sit on this object or a parent, because the end handler uses it
            // without a null check.
            consumable = GetComponentInParent<Consumable>();
        }

        public override int GetWeaponResourceCount()
        {
            return 0;
        }

        protected override void OnAvatarAbilityEnd(PlayerAbility ability)
        {
            base.OnAvatarAbilityEnd(ability);

            consumable.usedThisTurn = true;

            // The use is spent without awaiting, so the end handler returns before the loss
            // finishes.
            Galnefen.AsyncUtils.FireAndForget(()=>consumable.uses.Lose(1));
        }
    }
}
