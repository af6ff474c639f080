using System.Linq;
using BeastBreaker;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Pickups;
using BeastBreaker.Player;
using BeastBreaker.Player.StatusEffects;
using Xunit;

namespace Game.Tests
{
    // Armor sets and snail charms (host/Loadout.Armor.cs): their effects are in force once the fight has started.
    public class ArmorTests
    {
        private static Avatar avatar => FightManager.I.avatar;

        private static int Steps(string ability)
        {
            return (int)avatar.weapon.playerAbilities.Single(a => a.displayName == ability).steps;
        }

        [Fact]
        public void StatArmorAndSnailsRaiseTheStatsTheFightUses()
        {
            // The bow: the Shot is a projectile (30 steps), the RechargeRoll moves the avatar (8 steps).
            var (_, log) = Play.Run("wait 2", maxSeconds: 5f, weapon: "Bow", armor: "Capacitor+Swift+Sturdy+Launch+Magnet+Ricochet");

            Assert.Contains("Avatar stats: max actions 2, charge 5/55,", log);
            Assert.Equal(55, avatar.charge.max);
            Assert.Equal(45, Steps("Shot"));
            Assert.Equal(12, Steps("RechargeRoll"));
            Assert.Equal(2, avatar.GetComponent<PickupCollector>().pickupRadius);
            Assert.Contains("essence bounces 4", log);
            // The starting block is there until the start of the avatar's turn clears it.
            Assert.Contains("Avatar(Clone): health 10 -> 10, block 5 -> 0", log);

            Play.Run("wait 2", maxSeconds: 5f, armor: "Tactician");

            // The sword refills the actions to their raised max at the start of the turn.
            Assert.Equal(3, (int)avatar.actions);
        }

        [Fact]
        public void WardedArmorRemovesNegativeStatusEffectsAsTheyLand()
        {
            // Debug tool 8 (Add Avatar Status Effect): Sluggish (12, negative) then Hardened (1, positive), 2 turns each.
            const string add = "set 8 Debug/Choose Tool\npress Debug/Choose Tool\nset {0} Debug/Submit\npress Debug/Submit\nset 2 Debug/Submit\npress Debug/Submit\n";
            var (_, log) = Play.Run("wait 2\npress Debug/Open\n" + string.Format(add, 12) + string.Format(add, 1) + "wait 1", maxSeconds: 6f, armor: "Warded");

            Assert.Contains("Initializing Sluggish(Clone)(Clone) with value 2", log);
            Assert.Null(avatar.GetStatusEffectOfType(typeof(SluggishStatus)));
            Assert.DoesNotContain("steps 50%", log);
            Assert.NotNull(avatar.GetStatusEffectOfType(typeof(HardenedStatus)));
        }

        [Fact]
        public void BountifulArmorPlacesABonusTileEachTimeTheBeastSetsUp()
        {
            var (_, log) = Play.Run("end\nwait 4", maxSeconds: 8f, armor: "Bountiful");

            // Round 2 has begun: the round-1 tile was cleared before the new one was placed on an untouched scale.
            Assert.Contains("== Round 2", log);
            Assert.Matches("Tile modifiers: Scale \\S+ BonusChargeModifier\\r?\\n", log);
            var holders = FightManager.I.beast.allScales.Where(s => s.GetComponentInChildren<BonusChargeModifier>() != null).ToList();
            Assert.Single(holders);
            Assert.Equal(1, holders[0].tileModifierCount);
        }
    }
}
