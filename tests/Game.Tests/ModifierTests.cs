using System.Linq;
using BeastBreaker;
using BeastBreaker.Pickups;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using Xunit;

namespace Game.Tests
{
    // Tile modifiers (host/Modifiers.cs): with --modifier NAME each sword slash marks the parts it hits with the
    // modifier ahead of its damage. Against the starter beast the first slash at the core breaks the scale in the way
    // (Scale -1,0), the second reaches the core (2 health).
    public class ModifierTests
    {
        private static Avatar avatar => FightManager.I.avatar;
        private const string Slash = "ability 1\naim 0 0\nfire\n";

        [Theory]
        [InlineData("Cracked")]
        [InlineData("WeakPoint")]
        public void CrackedAndWeakPointAddOneDamageToTheHit(string modifier)
        {
            var (_, log) = Play.Run(Slash + Slash + "wait 2", maxSeconds: 12f, modifier: modifier);

            Assert.Contains("Core: health 2 -> 0", log);
            // The weak point goes with the hit it strengthened, and builds up Weak on the beast.
            Assert.Contains(modifier == "Cracked" ? "Tile modifiers: Core CrackedModifier" : "Beast conditions: Weak", log);
        }

        [Fact]
        public void BonusTilesGiveAnActionOrChargeWhenHit()
        {
            // Each slash costs an action and hits one bonus tile, which gives it back.
            Play.Run(Slash + Slash + "wait 2", maxSeconds: 12f, modifier: "BonusAction");
            Assert.Equal(2, avatar.actions.amount);

            Play.Run(Slash + Slash + "wait 2", maxSeconds: 12f, modifier: "BonusCharge");
            Assert.Equal(20, avatar.charge.amount);
        }

        [Fact]
        public void BonusTilesGiveAmmoInertiaOrAMote()
        {
            // The bow's shot: 3 ammo (none without). The hammer's smash: 2 more combo on each hammer ability (1 and 0
            // without). A mote tile drops a mote: here the core's, from the heavy slash that kills it (the scale in the
            // way is killed with debug tool 14, the charge set with 6), kept through the beast's death and collected.
            Play.Run(Slash + "wait 2", maxSeconds: 8f, weapon: "Bow", modifier: "BonusAmmo");
            Assert.Equal(3, avatar.ammo.amount);

            Play.Run(Slash + "wait 2", maxSeconds: 8f, weapon: "Hammer", modifier: "BonusInertia");
            Assert.Equal(new[] { 3, 2 }, avatar.weapon.playerAbilities.OfType<HammerAbility>().Select(h => h.combo.amount));

            Play.Run(Play.Open + Play.Click(14, (-300, 0)) + Play.Choose(6) + Play.Submit(10) + "ability 2\naim 0 0\nfire\nwait-end\nconfirm-all", maxSeconds: 40f, modifier: "BonusMote");
            Assert.Equal(1, FightManager.I.collectedMotes.Values.Sum());
        }

        [Fact]
        public void LootAddsThreeQuartersMoreMotesToTheMarkedCoresDrop()
        {
            // The tiger (level 5): the avatar is moved below the pelvis (debug tool 15); the first slash breaks the scale
            // below it, the second marks it. It will drop 5 + 4 motes.
            const string move = "wait 2\npress Debug/Open\nset 15 Debug/Choose Tool\npress Debug/Choose Tool\naim 600 -800\npress UI/Click\nwait 0.5\npress Debug/Choose Tool\n";
            var (_, log) = Play.Run(move + "ability 1\naim 600 0\nfire\nability 1\naim 600 0\nfire\nwait 2", maxSeconds: 12f, beast: "tiger", level: 5, modifier: "Loot");

            Assert.Contains("Tile modifiers: Pelvis LootModifier", log);
            Assert.Equal(9, FightManager.I.beast.allCores.Single(c => c.name == "Pelvis").GetComponent<MoteDropper>().motesToDrop.Count);
        }

        [Fact]
        public void ADaggerKnifeMarksThePartItSticksInUntilItIsPulledOut()
        {
            // The second knife sticks in the core (Stunted). The core's health is set back to 2 (debug tool 13) so the
            // dash that pulls the knives out leaves it alive: unmarked, it lets the broken scale regrow in round 2.
            const string toss = "ability 1\naim 0 0\nfire\n";
            var (_, log) = Play.Run(toss + toss + "wait 0.5\npress Debug/Open\n" + Play.Choose(13) + Play.Submit(2) + "aim 0 0\npress UI/Click\nwait 0.5\n" + Play.Choose(13)
                + "ability 2\naim 0 0\nfire\nwait 1\n" + Play.EndTurn, maxSeconds: 16f, weapon: "Dagger", modifier: "Stunted");

            Assert.Contains("Tile modifiers: Core StuntedModifier", log);
            Assert.Contains("Scale -1,0: health 0 -> 1", log.Substring(log.IndexOf("== Round 2")));
        }

        [Fact]
        public void ExplosiveTileBurstsWhenHitAndBreaksTheScalesAround()
        {
            var (_, log) = Play.Run(Slash + "wait 2", maxSeconds: 8f, modifier: "Explosive");

            Assert.Contains("Scale -1,1: health 1 -> 0", log);
            Assert.Contains("Scale -1,-1: health 1 -> 0", log);
        }

        [Fact]
        public void UnstableTileExplodesWhenItDiesAndChainsThroughTheBeast()
        {
            var (_, log) = Play.Run(Slash + "wait 2", maxSeconds: 8f, modifier: "Unstable");

            Assert.Contains("Tile modifiers: Scale -1,0 UnstableModifier", log);
            Assert.Contains("Core: health 2 -> 0", log);
            Assert.Equal(0, FightManager.I.beast.allCores.Count(c => c.entity.isAlive));
        }

        [Fact]
        public void DecayDamagesItsPartWhenTheBeastRegrows()
        {
            var (_, log) = Play.Run(Slash + Slash + "wait 2\nend\nwait 4", maxSeconds: 15f, modifier: "Decay");

            Assert.Contains("Core: health 2 -> 1", log);
            Assert.Contains("Core: health 1 -> 0", log.Substring(log.IndexOf("== Round 2")));
        }

        [Fact]
        public void StuntedStopsItsNeighboursRegrowing()
        {
            // The marked core lives on; the broken scale beside it stays broken.
            var (_, log) = Play.Run(Slash + Slash + "wait 2\nend\nwait 4", maxSeconds: 15f, modifier: "Stunted");

            Assert.Contains("Tile modifiers: Core StuntedModifier", log);
            Assert.Contains("== Round 2", log);
            Assert.DoesNotContain("Scale -1,0: health 0 -> 1", log);
        }
    }
}
