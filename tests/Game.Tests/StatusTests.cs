using System.Linq;
using BeastBreaker;
using BeastBreaker.Player;
using BeastBreaker.Player.StatusEffects;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The avatar's status effects (host/Statuses.cs), each from a tonic (--consumable <Name>Tonic: 2 turns) against the
    // starter beast with the sword (at level 2 its rampage counter lasts three rounds). The first slash at the core breaks the scale in the way, the second reaches the core.
    public class StatusTests
    {
        private static Avatar avatar => FightManager.I.avatar;
        private const string Drink = "wait 2\nclick ConsumableSlotView(Clone)\nfire\nwait 1\n";
        private const string Slash = "ability 1\naim 0 0\nfire\n";

        [Theory]
        [InlineData("IncreaseHaste", "steps 150%")]
        [InlineData("Restraint", "steps 50%")]
        [InlineData("IncreaseLaunch", "projectile steps 150%")]
        [InlineData("IncreasePickup", "pickup radius 3")]
        public void StatStatusesChangeTheAvatarsStatsUntilTheyTickDown(string status, string stat)
        {
            var (_, log) = Play.Run(Drink + EndTurn + EndTurn, maxSeconds: 20f, level: 2, consumables: new[] { status + "Tonic" });

            Assert.Contains($"Avatar status: +{status} 2", log);
            Assert.Contains(stat, log.Substring(log.IndexOf("Initializing"), log.IndexOf("== Round 2") - log.IndexOf("Initializing")));
            // Two turn starts later it is gone, and so is its change.
            Assert.Contains($"Avatar status: -{status}", log.Substring(log.IndexOf("== Round 3")));
            Assert.Null(avatar.GetStatusEffectOfType(typeof(IncreaseHasteStatus).Assembly.GetType($"BeastBreaker.Player.StatusEffects.{status}Status")));
            Assert.Equal(100, avatar.avatarSteps.Calculate(100));
            Assert.Equal(100, avatar.projectileSteps.Calculate(100));
            Assert.Equal(1, avatar.pickupRadius.Calculate(1));
        }

        [Fact]
        public void StrengthAddsItsValueToEachHitAndSappedTakesOneOff()
        {
            var (_, log) = Play.Run(Drink + Slash + Slash + "wait 2", maxSeconds: 15f, consumables: new[] { "IncreaseStrengthTonic" });

            // A slash of 1 does 3: the core goes at once.
            Assert.Contains("Avatar damage: a hit of 1 does 3, of 3 does 5", log);
            Assert.Contains("Core: health 2 -> 0", log);

            (_, log) = Play.Run(Drink + "wait 1", maxSeconds: 6f, consumables: new[] { "SappedTonic" });

            Assert.Equal(1, avatar.damage.Calculate(1));
            Assert.Equal(2, avatar.damage.Calculate(3));
        }

        [Fact]
        public void VigorAddsOneDamageToAPartLeftAboveOneHealth()
        {
            // The frog's belly (10 health) behind a scale; its first turn takes longer to set up.
            var (_, log) = Play.Run("wait 4\n" + Drink + Slash + Slash + "wait 2", maxSeconds: 16f, beast: "frog", consumables: new[] { "VigorTonic" });

            Assert.Contains("Belly: health 10 -> 8", log);
        }

        [Fact]
        public void ToxinDamagesTheAvatarAtEachTurnStartByItsValueThenIsRemoved()
        {
            // Level 2: the beast hits for 2 at the end of each round.
            var (_, log) = Play.Run(Drink + EndTurn + EndTurn, maxSeconds: 20f, level: 2, consumables: new[] { "ToxinTonic" });

            Assert.Contains("Avatar(Clone): health 8 -> 6", log.Substring(log.IndexOf("== Round 2")));
            Assert.Contains("Avatar(Clone): health 4 -> 3", log.Substring(log.IndexOf("== Round 3")));
            Assert.Contains("Avatar status: -Toxin", log);
        }

        [Fact]
        public void ConcentrationMakesTheAbilitiesFree()
        {
            // The heavy slash costs 10 charge and the avatar has none.
            var (_, log) = Play.Run(Drink + Slash + "ability 2\naim 0 0\nfire\nwait 2", maxSeconds: 15f, consumables: new[] { "ConcentrationTonic" });

            Assert.Contains("Firing ability \"Heavy Slash\"", log);
            Assert.All(avatar.weapon.playerAbilities, a => Assert.Equal(0, a.chargeCost.amount));
        }

        [Theory]
        [InlineData("Invulnerable")]
        [InlineData("Parry")]
        public void InvulnerableAndParryStopTheBeastsHits(string status)
        {
            var (_, log) = Play.Run(Drink + EndTurn, maxSeconds: 12f, level: 2, consumables: new[] { status + "Tonic" });

            Assert.Contains("Triggering attack", log);
            Assert.DoesNotContain("Avatar(Clone): health", log);
            Assert.Equal(10, avatar.entity.health.amount);
        }

        [Fact]
        public void RetaliateHitsTheAttackingCoreForTheBeastsStrength()
        {
            var (_, log) = Play.Run(Drink + EndTurn, maxSeconds: 12f, consumables: new[] { "RetaliateTonic" });

            // Strength 1 at level 1: the core survives, so its hit still lands.
            Assert.Matches("(?s)Triggering attack.*Core: health 2 -> 1.*Avatar\\(Clone\\): health 10 -> 9", log);
        }

        [Fact]
        public void RiposteGivesAnActionAboveTheMaximumAfterAnAttack()
        {
            var (_, log) = Play.Run(Drink + EndTurn, maxSeconds: 12f, consumables: new[] { "RiposteTonic" });

            Assert.Contains("Avatar actions: 3", log.Substring(log.IndexOf("== Round 2")));
            Assert.Equal(3, avatar.actions.amount);
        }

        [Fact]
        public void ProtectionRemovesANegativeEffectAsItLands()
        {
            // The debug tool (8) adds Toxin (11) with value 3.
            const string toxin = "press Debug/Open\nset 8 Debug/Choose Tool\npress Debug/Choose Tool\nset 11 Debug/Submit\npress Debug/Submit\nset 3 Debug/Submit\npress Debug/Submit\nwait 1\n";
            var (_, log) = Play.Run(Drink + toxin + EndTurn, maxSeconds: 15f, consumables: new[] { "ProtectionTonic" });

            Assert.Matches("(?s)Avatar status: \\+Toxin 3.*Avatar status: -Toxin", log);
            Assert.Null(avatar.GetStatusEffectOfType(typeof(ToxinStatus)));
            Assert.Equal(9, avatar.entity.health.amount);
        }

        [Fact]
        public void StymiedStopsTheEssenceAndDroneEssenceShootsFromItsImpacts()
        {
            // The explosive essence alone breaks the scales around the first impact.
            var (_, log) = Play.Run(Drink + Slash + "wait 2", maxSeconds: 10f, essence: "Explosive", consumables: new[] { "StymiedTonic" });

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.DoesNotContain("Scale -1,1: health", log);

            (_, log) = Play.Run(Drink + Slash + "wait 2", maxSeconds: 10f, essence: "Explosive", consumables: new[] { "DroneEssenceTonic" });

            Assert.Matches("(?s)Shooting projectile \"Drone Shot.*Core: health 2 -> 1", log);
        }

        [Fact]
        public void DazedHidesTheBounceOfTheAim()
        {
            Play.Run(Drink + "ability 1\naim 0 0\nwait 1", maxSeconds: 6f, consumables: new[] { "DazedTonic" });

            Assert.True(avatar.projectile.aimView.noBounceDisplay.activeSelf);
        }
    }
}
