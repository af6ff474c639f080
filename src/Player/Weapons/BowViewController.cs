/*
 * Bow weapon controller. Equipping shows the ammo display and adds base charge per turn, and while
 * equipped, each ammo change adds or removes chargePerAmmo of charge per turn per unit. At turn
 * end, the share of charge per turn owed to ammo is withheld and instead paid out one ammo at a
 * time with a shrinking delay, spending all ammo. Abilities that cost ammo are checked and paid
 * against avatar.ammo as well as the base costs.
 */
using System.Threading.Tasks;
using BeastBreaker.Combat;
using BeastBreaker.Human;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Weapons
{
    public class BowViewController : WeaponViewController
    {
        [RequireReference] public ResourceView ammoDisplay;
        public ShowTooltipWhenSelected chargePopup;
        public int baseChargePerTurn = 10;
        public int chargePerAmmo = 10;
        public Data.TooltipData chargeTooltip;
        public float delayBetweenBonusAmmoAnimation = 0.2f;
        public float bonusAmmoAnimationDelayModifier = 0.75f;
        public CanvasPopper chargePopper;
        public CanvasPopper ammoPopper;

        private void OnEnable()
        {
            onEquip += OnEquip;
            onUnequip += OnUnequip;
        }
        
        private void OnDisable()
        {
            onEquip -= OnEquip;
            onUnequip -= OnUnequip;
        }

        public override async Task EquipTo(Avatar avatar)
        {
            ammoDisplay.gameObject.SetActive(true);
            ammoDisplay.SetResource(avatar.ammo);
            await avatar.chargePerTurn.Gain(baseChargePerTurn, animate: false);
            chargePopup.defaultTooltip = chargeTooltip;
            await base.EquipTo(avatar);
        }

        public override async Task ResolveTurn()
        {
            // give up that sweet sweet spare charge
            var spareAmmoTurnChargeBonus = chargePerAmmo * avatar.ammo.amount;
            // Example: base 10 plus 3 ammo at 10 each makes chargePerTurn 40; 40 - 30 = 10 is
            // gained here, and the other 30 comes from the loop below.
            await avatar.charge.Gain((int)avatar.chargePerTurn - spareAmmoTurnChargeBonus, animate: false);

            if (avatar.ammo.amount > 0)
            {
                // if we don't have ammo, immediately go to the next weapon
                await Await.Seconds(delayBetweenBonusAmmoAnimation);
            }

            var thisTurnDelay = delayBetweenBonusAmmoAnimation;
            while (avatar.ammo.amount > 0)
            {
                await avatar.ammo.Lose(1);
                await avatar.charge.Gain(chargePerAmmo, animate: false);
                chargePopper.Pop();
                ammoPopper.Pop();
                await Await.Seconds(thisTurnDelay);
                // Each wait shrinks by the modifier; with 0.2 and 0.75 the waits are 0.2, 0.15 and
                // 0.1125 seconds.
                thisTurnDelay *= bonusAmmoAnimationDelayModifier;
            }
            
            await base.ResolveTurn();
        }

        protected override bool CanAffordAbility(PlayerAbility ability)
        {
            return (!(ability is BowAbility bowAbility) || bowAbility.ammoCost <= avatar.ammo)
                   && base.CanAffordAbility(ability);
        }

        protected override void PayForAbility(PlayerAbility ability)
        {
            var ammoCost = (ability is BowAbility bowAbility ? bowAbility.ammoCost : 0);
            if (ammoCost > 0)
            {
                // Not awaited, so the base payment runs before the ammo loss completes.
                AsyncUtils.FireAndForget(() => avatar.ammo.Lose(ammoCost));
            }

            base.PayForAbility(ability);
        }

        private void OnEquip(Avatar avatar)
        {
            avatar.ammo.onChangeAmount += OnChangeAmmo;
        }
        
        private void OnUnequip(Avatar avatar)
        {
            avatar.ammo.onChangeAmount -= OnChangeAmmo;
        }

        private void OnChangeAmmo(Resources.ResourceChangeRecord record)
        {
            // Example: gaining 2 ammo with chargePerAmmo 10 adds 20 to chargePerTurn, and losing 1
            // removes 10.
            var amount = record.changeAmount * chargePerAmmo;
            if (amount > 0)
            {
                AsyncUtils.FireAndForget(() => avatar.chargePerTurn.Gain(amount, animate: false));
            }
            else if (amount < 0)
            {
                AsyncUtils.FireAndForget(() => avatar.chargePerTurn.Lose(-amount));
            }
        }
    }
}
