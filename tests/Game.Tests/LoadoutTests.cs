using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts;
using BeastBreaker.Pickups;
using BeastBreaker.Player;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Records;
using Host;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // What the avatar brings besides its weapon (host/Loadout.cs), against the starter beast with the sword. The beast
    // hits the avatar for its level at the end of each round; its rampage counter starts at its level.
    public class LoadoutTests
    {
        private static Avatar avatar => FightManager.I.avatar;

        [Fact]
        public void HealthPotionRestoresHealthWithoutAnActionAndIsRemovedWhenItsUsesRunOut()
        {
            // Level 2: 2 damage a round, three rounds. The potion (2 uses, 3 health) is clicked in rounds 2 and 3.
            const string use = "wait 4\nclick ConsumableSlotView(Clone)\nfire\nwait 1\n";
            var (_, log) = Play.Run("end\n" + use + "end\n" + use, maxSeconds: 25f, level: 2, consumables: new[] { "HealthPotion" });

            Assert.Equal(2, Regex.Matches(log, "Avatar\\(Clone\\): health 8 -> 10").Count);
            Assert.Empty(avatar.consumables);
            // The turn goes on with every action left.
            Assert.Equal(avatar.actions.max, (int)avatar.actions);
            Assert.Contains("[Battle] Phase: Resolve Avatar Turn", log.Substring(log.LastIndexOf("== Round 3")));
        }

        [Fact]
        public void BowscoutCountersTheRampageAndRefillsTheCounter()
        {
            // Two quiet rounds empty the counter (1); Bowscout's splash waits for a confirm, then it shoots arrows in
            // from the arena's edges.
            var (result, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 2", maxSeconds: 20f, companions: new[] { "Bowscout" });

            Assert.Null(result.scene);
            Assert.Contains("Shooting projectile \"Bowscout Arrow", log);
            Assert.Contains("Core: health 2 -> 1", log);
            Assert.Contains("Scale 1,0: health 1 -> 0", log);
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
            Assert.True(avatar.companions.Single().isUsed);
            Assert.Matches("(?s)Companion splash: \"Leave this one to me!\".*Shooting projectile \"Bowscout Arrow.*Companion outro: ", log);
        }

        [Fact]
        public void PoppyThrowsBouncingSeedsFromTheEdgesAndRefillsTheCounter()
        {
            // Poppy's seeds only bounce: its impact handler plays a sound and the seeds carry no ability, so no part
            // is damaged by them.
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 3", maxSeconds: 20f, companions: new[] { "Poppy" });

            Assert.Equal(10, Regex.Matches(log, "Done shooting projectile \"Poppy Seed").Count);
            string counter = log.Substring(log.IndexOf("Companion splash"), log.IndexOf("Companion outro") - log.IndexOf("Companion splash"));
            Assert.DoesNotContain("Scale", counter);
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
            Assert.True(avatar.companions.Single().isUsed);
        }

        [Fact]
        public void CinnabarGivesTheAvatarStrengthAndHardened()
        {
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 5", maxSeconds: 20f, companions: new[] { "Cinnabar" });

            Assert.Matches("(?s)Companion splash: .*Initializing Strength\\(Clone\\) with value 1.*Initializing Hardened\\(Clone\\) with value 2.*Companion outro: ", log);
            // Round 3 has begun: one turn ticked off each, so the strength has run out and the avatar stays Hardened.
            Assert.Null(avatar.GetStatusEffectOfType(typeof(IncreaseStrengthStatus)));
            Assert.Equal(1, (int)avatar.GetStatusEffectOfType(typeof(HardenedStatus)).value.amount);
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
        }

        [Fact]
        public void AlchemillaMarksEveryCoreAsAWeakPointAndRefillsTheCounter()
        {
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 5", maxSeconds: 20f, companions: new[] { "Alchemilla" });

            // Each core holds a weak point whose crosshair was placed over it when it took hold.
            foreach (var core in FightManager.I.beast.allCores)
            {
                var weakPoint = core.GetComponentInChildren<WeakPointModifier>();
                Assert.NotNull(weakPoint);
                Assert.Equal(1, core.tileModifierCount);
                Assert.True(weakPoint.transform.childCount > 0);
            }
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
        }

        [Fact]
        public void UmbraCracksAThirdOfTheLivingScalesAndRefillsTheCounter()
        {
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 11", maxSeconds: 25f, companions: new[] { "Umbra" });

            var scales = FightManager.I.beast.allScales;
            int cracked = scales.Count(s => s.GetComponentInChildren<CrackedModifier>() != null);
            Assert.Equal(scales.Count() / 3, cracked);
            Assert.True(cracked > 0);
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
        }

        [Fact]
        public void MallowThrowsBouncingItemsFromTheEdgesAndRefillsTheCounter()
        {
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 4", maxSeconds: 20f, companions: new[] { "Mallow" });

            Assert.Equal(3, Regex.Matches(log, "Done shooting projectile \"Mallow Puff").Count);
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
            Assert.True(avatar.companions.Single().isUsed);
        }

        [Fact]
        public void NobleBlastsARingAroundTheCentreAndRefillsTheCounter()
        {
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 10", maxSeconds: 30f, companions: new[] { "Noble" });

            string counter = log.Substring(log.IndexOf("Companion splash"), log.IndexOf("Companion outro") - log.IndexOf("Companion splash"));
            Assert.Matches("(Scale|Core)[^:]*: health \\d+ -> \\d+", counter);
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
        }

        [Fact]
        public void TempestFiresBouncingBallsThatBreakScalesAndRefillsTheCounter()
        {
            // As host/plays/loadout-tempest.txt. Whether an impact breaks its scale is drawn from a shuffled deck
            // (about half do), so only some of the scales break.
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 5", maxSeconds: 20f, companions: new[] { "Tempest" });

            Assert.Equal(2, Regex.Matches(log, "Shooting projectile \"Tempest Ball").Count);
            string counter = log.Substring(log.IndexOf("Companion splash"), log.IndexOf("Companion outro") - log.IndexOf("Companion splash"));
            Assert.Matches("Scale [^:]*: health 1 -> 0", counter);
            Assert.DoesNotContain("Core: health", log);
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
        }

        [Fact]
        public async Task TempestWithAFullChanceBreaksEveryScaleItsBallHits()
        {
            TempestBattleCompanion tempest = new GameObject("Tempest").AddComponent<TempestBattleCompanion>().Set("damageChance", 1f);
            Entity scale = new GameObject("Scale") { layer = (int)GameLayer.BeastScale }.AddComponent<Entity>();
            var impact = new ImpactRecord(null, Vector2.zero, Vector2.right, Vector2.left, Vector2.left, 1, false, false, false);
            impact.AddEntity(scale);

            await (Task)typeof(TempestBattleCompanion).GetMethod("OnArrowImpact", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tempest, new object[] { null, impact, null });
            Assert.False(scale.isAlive);
        }

        [Fact]
        public void EchoThrowsDaggersThatBreakEveryScaleAndStickInTheCoreAndRefillsTheCounter()
        {
            // As host/plays/loadout-echo.txt.
            var (_, log) = Play.Run("end\nend\nwait 5\nconfirm\nwait 3", maxSeconds: 20f, companions: new[] { "Echo" });

            string counter = log.Substring(log.IndexOf("Companion splash"), log.IndexOf("Companion outro") - log.IndexOf("Companion splash"));
            Assert.Equal(8, Regex.Matches(counter, "Scale [^:]*: health 1 -> 0").Count);
            Assert.DoesNotContain("Core: health", log);
            Assert.NotEmpty(FightManager.I.beast.allCores.Single().GetComponentsInChildren<DaggerItem>());
            Assert.Contains("Rampage counter: 1/1", log.Substring(log.IndexOf("== Round 3")));
        }

        [Fact]
        public void ArcaneEssenceDispelsTheGlyphScalesItSplashesAndSoLiftsTheCoresShield()
        {
            // As host/plays/loadout-arcane.txt: the first slash breaks "Scale -1,0" and splashes the scales beside it.
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nwait 1", maxSeconds: 10f, beast: "arcane", essence: "Arcane");

            Assert.Contains("Scale -1,1: health 1 -> 0", log);
            Assert.DoesNotContain("Scale -1,-1: health 1 -> 0", log);
            Assert.Contains("Core: health 2 -> 1", log);
            // The dispelled scale has lost its glyph; the core keeps its own.
            Assert.Single(FightManager.I.beast.GetComponentsInChildren<GlyphTile>());
        }

        [Fact]
        public void ArcaneCoreIsInvulnerableUntilItsGlyphScaleDies()
        {
            // As host/plays/beast-arcane.txt (level 2: three rounds before the beast flees). Round 1's second slash
            // reaches the core; round 2 breaks the glyph scale; round 3's second slash reaches the core again.
            const string slash = "ability 1\naim 0 0\nfire\n";
            var (_, log) = Play.Run(slash + slash + "ability 1\naim -300 300\nfire\n" + slash + slash + slash + "wait 2", maxSeconds: 40f, level: 2, beast: "arcane");

            string round3 = log.Substring(log.IndexOf("== Round 3"));
            Assert.DoesNotContain("Core: health", log.Substring(0, log.IndexOf("== Round 3")));
            Assert.Contains("Scale -1,1: health 1 -> 0", log);
            // The glyph scale has regrown, but the shield stays lifted.
            Assert.Contains("Scale -1,1: health 0 -> 1", round3);
            Assert.Contains("Core: health 2 -> 1", round3);
            Assert.False(FightManager.I.beast.allCores.Single().entity.isInvulnerable);
        }

        [Fact]
        public void ArcaneCoreWhoseGlyphNoScaleCarriesCanBeHurt()
        {
            // The beast's prefab loses the glyph of its scale before the fight starts, so no scale carries the core's.
            Action strip = () =>
            {
                GameObject prefab = (GameObject)UnityEngine.AddressableAssets.Addressables.catalog["beast"];
                UnityEngine.Object.DestroyImmediate(prefab.GetComponentsInChildren<GlyphTile>(true).SingleOrDefault(glyph => glyph.name == "Scale -1,1"));
            };
            EngineLoop.onUpdate += strip;
            string log;
            try
            {
                (_, log) = Play.Run("ability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nwait 1", maxSeconds: 10f, beast: "arcane");
            }
            finally
            {
                EngineLoop.onUpdate -= strip;
            }

            Assert.Contains("Core: health 2 -> 1", log);
            Assert.DoesNotContain("KeyNotFoundException", log);
        }

        [Fact]
        public void AcidEssenceDamagesTheSplashedPartsWhenTheBeastRegrows()
        {
            // As host/plays/loadout-acid.txt. The broken scale loses its acid when it dies, so it regrows unharmed.
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nwait 1\nend\nwait 4", maxSeconds: 12f, essence: "Acid");

            string round2 = log.Substring(log.IndexOf("== Round 2"));
            Assert.Contains("Scale -1,0: health 0 -> 1", round2);
            Assert.Contains("Scale -1,1: health 1 -> 0", round2);
            Assert.Contains("Scale -1,-1: health 1 -> 0", round2);
            Assert.DoesNotContain("Scale -1,0: health 1 -> 0", round2);
            Assert.DoesNotContain("Core: health", log);
        }

        [Fact]
        public void ExplosiveEssenceBurstsAtTheFirstImpactAndBreaksTheScalesAround()
        {
            // Without essence this slash breaks only "Scale -1,0".
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nwait 1", maxSeconds: 8f, essence: "Explosive");

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.Contains("Scale -1,1: health 1 -> 0", log);
            Assert.Contains("Scale -1,-1: health 1 -> 0", log);
            Assert.DoesNotContain("Core: health", log);
        }

        [Fact]
        public void ExplosiveEssenceBurstTakesInTheBeastsPartsOnly()
        {
            // The knife's burst is where the knife is; the knife is on the pickup layer, outside the damage collision mask.
            var caught = new System.Collections.Generic.List<string>();
            System.Action watch = () =>
            {
                foreach (AreaOfEffect aoe in UnityEngine.Object.FindObjectsOfType<AreaOfEffect>())
                {
                    caught.AddRange(aoe.entities.Select(entity => entity.name).Except(caught));
                }
            };
            UnityEngine.EngineLoop.onUpdate += watch;
            try
            {
                Play.Run("ability 1\naim 0 0\nfire\nwait 1", maxSeconds: 8f, weapon: "Dagger", essence: "Explosive");
            }
            finally
            {
                UnityEngine.EngineLoop.onUpdate -= watch;
            }

            Assert.Contains("Scale -1,1", caught);
            Assert.DoesNotContain("Knife(Clone)", caught);
        }

        [Fact]
        public void FireEssenceScorchesTheSplashedPartsSoTheBrokenScaleCannotRegrow()
        {
            // Without essence "Scale -1,0" regrows when the beast sets up round 2.
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nwait 1\nend\nwait 4", maxSeconds: 12f, essence: "Fire");

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.Contains("== Round 2", log);
            Assert.DoesNotContain("Scale -1,0: health 0 -> 1", log);
        }

        [Fact]
        public void VitalArmorRaisesMaxHealth()
        {
            var (_, log) = Play.Run("end\nwait 3", maxSeconds: 8f, armor: "Vital");

            Assert.Equal(15, avatar.entity.health.max);
            Assert.Contains("Avatar(Clone): health 15 -> 14", log);
        }

        [Fact]
        public void HardenedTonicGivesBlockOnEachHitUntilItTicksDownAndIsRemoved()
        {
            // Level 2: the beast hits for 2 at the end of each round. The tonic makes the avatar Hardened for 2 turns.
            const string drink = "wait 2\nclick ConsumableSlotView(Clone)\nfire\nwait 1\nend\nwait 4\n";
            var (_, log) = Play.Run(drink, maxSeconds: 15f, level: 2, consumables: new[] { "HardenedTonic" });

            // Round 2 has begun: one turn ticked off, the effect stays.
            Assert.Contains("Initializing Hardened(Clone) with value 2", log);
            Assert.Contains("Avatar(Clone): health 10 -> 8, block 0 -> 2", log);
            Assert.Contains("== Round 2", log);
            Assert.Equal(1, (int)avatar.GetStatusEffectOfType(typeof(HardenedStatus)).value.amount);

            (_, log) = Play.Run(drink + "end\nwait 4\nend\nwait 4", maxSeconds: 30f, level: 2, consumables: new[] { "HardenedTonic" });

            // Round 2's hit still gives block; round 3 begins with the effect run out and removed.
            Assert.Contains("Avatar(Clone): health 8 -> 6, block 0 -> 2", log);
            Assert.Contains("Avatar(Clone): health 6 -> 4, block 0 -> 0", log);
            Assert.Null(avatar.GetStatusEffectOfType(typeof(HardenedStatus)));
        }

        [Fact]
        public void MotesDroppedByADeadCoreAreCollectedByTheNextShotAndTransferredAtTheEnd()
        {
            // As host/plays/motes.txt: the tiger (level 5) drops 10 Earth motes, 5 from each core. The pelvis is killed
            // in round 1; in round 2 the avatar slashes from below it toward it, then Instant Win ends the fight.
            const string tool = "press Debug/Choose Tool\n";
            const string slash = "wait 2\npress Debug/Open\nset 14 Debug/Choose Tool\n" + tool + "aim 600 0\npress UI/Click\nwait 0.5\n" + tool
                + "end\nwait 6\nset 15 Debug/Choose Tool\n" + tool + "aim 600 -800\npress UI/Click\nwait 0.5\n" + tool
                + "ability 1\naim 600 0\nfire\nwait 3\n";
            var (_, log) = Play.Run(slash, maxSeconds: 25f, level: 5, beast: "tiger");

            Assert.Contains("MOTES > Beast mote counts: 10x Earth", log);
            Assert.Contains("Pelvis: health 2 -> 0", log);
            Assert.Contains("Done firing ability \"Slash\"", log);
            // The slash's steps pass within reach of the motes it gathers (where they scattered is random).
            int collected = FightManager.I.collectedMotes.Values.Sum();
            Assert.InRange(collected, 1, 5);

            (_, log) = Play.Run(slash + "set 0 Debug/Choose Tool\n" + tool + "wait-end\nconfirm-all\n", maxSeconds: 60f, level: 5, beast: "tiger");

            Assert.Contains($"MOTES > Gained {FightManager.I.collectedMotes.Values.Sum()} Earth motes", log);
            Assert.True(FightManager.I.collectedMotes.Values.Sum() >= collected);
        }

        [Fact]
        public void MotesNobodyCollectsAreGoneWhenTheFourthRoundBegins()
        {
            // As host/plays/motes-expire.txt: the pelvis's 3 motes scatter in round 1 and lie through rounds 2 and 3.
            var (_, log) = Play.Run(Script("motes-expire"), maxSeconds: 60f, level: 3, beast: "tiger");

            // They are gone before the player chooses Instant Win, whose death effect would gather them anyway.
            AssertInOrder(log, "Motes lying: 3", "== Round 2", "== Round 3", "== Round 4", "Phase: Start Player Turn", "Motes lying: 0", "> set 0 Debug/Choose Tool");
            Assert.DoesNotContain("Motes lying: 0", log.Substring(0, log.IndexOf("== Round 4")));
        }
    }
}
