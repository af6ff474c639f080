/*
 * Dagger weapon controller. Equipping adds a fixed chargePerTurn to the avatar, and each turn
 * grants the avatar's full charge per turn before base resolution. Dagger abilities that track a
 * count cannot be used at zero, and paying spends either one use or the whole count.
 */
using System.Threading.Tasks;
using BeastBreaker.Human;
using BeastBreaker.Player.Ability;
using BeastBreaker.UI;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Weapons
{
    public class DaggerViewController : WeaponViewController
    {
        public int chargePerTurn = 20;
        public ShowTooltipWhenSelected chargePopup;
        public Data.TooltipData chargeTooltip;

        public override async Task EquipTo(Avatar avatar)
        {
            await avatar.chargePerTurn.Gain(chargePerTurn, animate: false);
            chargePopup.defaultTooltip = chargeTooltip;
            await base.EquipTo(avatar);
        }

        public override async Task ResolveTurn()
        {
            await avatar.charge.Gain((int)avatar.chargePerTurn, animate: false);
            await base.ResolveTurn();
        }

        protected override bool CanAffordAbility(PlayerAbility ability)
        {
            // Only counted dagger abilities are gated here; others fall through to the base check.
            if (ability is DaggerAbility { hasCount: true } daggerAbility && (int)daggerAbility.count == 0)
            {
                return false;
            }

            return base.CanAffordAbility(ability);
        }
        
        protected override void PayForAbility(PlayerAbility ability)
        {
            if (ability is DaggerAbility { hasCount: true } daggerAbility)
            {
                // Not awaited, so the base payment proceeds before the count drops; usesAllCount
                // empties the count, for example from 3 to 0.
                AsyncUtils.FireAndForget(() => daggerAbility.count.Lose(daggerAbility.usesAllCount ? daggerAbility.count.amount : 1));
            }

            base.PayForAbility(ability);
        }
    }
}
