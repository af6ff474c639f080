/*
 * Each test drives one weapon through a short command script with Play.Run. It then inspects the
 * log together with the avatar that FightManager.I still holds after the run, so the charge, ammo,
 * combo and view checks read state that run left. The two async Spellbook tests use a brief script
 * only to set the fight up. They then call ShuffleSpread on the weapon directly.
 */
using BeastBreaker;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using Xunit;

namespace Game.Tests
{
    // The other four weapons from the start (abilities built in host/Weapons.cs). The avatar starts at (-1800, 0), left
    // of the beast's 3x3 tiles; aiming at (0, 0) meets "Scale -1,0" first, then the core (2 health).
    public class WeaponTests
    {
        /// <summary>
        /// The avatar is read after Play.Run returns, so it holds whatever state the script left
        /// behind.
        /// </summary>
        private static Avatar avatar => FightManager.I.avatar;

        [Fact]
        public void BowShotBreaksTheScaleAndTheRollNocksAnArrow()
        {
            // The 3 starting arrows became 30 charge at the turn's start; a Shot costs 10.
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nability 2\naim -2200 0\nfire\nwait 1", maxSeconds: 12f, weapon: "Bow");

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            // The Shot stops at the scale, so the core behind it takes no damage.
            Assert.DoesNotContain("Core: health", log);
            // Worked: the 30 charge minus 10 for one Shot leaves 20, and the roll aimed at (-2200,
            // 0) adds no charge.
            Assert.Equal(20, (int)avatar.charge);
            Assert.Equal(1, (int)avatar.ammo);
        }

        [Fact]
        public void BowHotkeyOfTheEmptyFourthSlotLeavesTheShotSelected()
        {
            // Pressing the hotkey of an empty fourth slot must neither throw nor change the
            // selection. The fire that follows still uses the Shot chosen by "ability 1".
            var (_, log) = Play.Run("ability 1\npress Battle/Ability Hotkey 4\naim 0 0\nfire\nwait 1", maxSeconds: 12f, weapon: "Bow");

            Assert.DoesNotContain("Exception", log);
            Assert.Contains("Scale -1,0: health 1 -> 0", log);
        }

        [Fact]
        public void DaggerKnifeSticksInTheCoreAndTheDashPicksTheKnivesBackUp()
        {
            // Two tosses at (0, 0): the first breaks the scale and the second reaches the core.
            // After a half-second wait, the Dash is aimed through both.
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nwait 0.5\nability 2\naim 0 0\nfire\nwait 1", maxSeconds: 15f, weapon: "Dagger");

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.Contains("Core: health 2 -> 1", log);
            DaggerAbility toss = avatar.weapon.playerAbilities[0].As<DaggerAbility>();
            // After two throws and the Dash, the Toss's count is 3.
            Assert.Equal(3, (int)toss.count);
            // Exactly two knife projectiles are destroyed, one for each throw.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "Destroying projectile \"Knife").Count);
        }

        [Fact]
        public void HammerSlamBreaksTheCoreAndBuildsItsCombo()
        {
            // Smash fires first and Slam second, both aimed through the scale at the core.
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nability 2\naim 0 0\nfire\nwait 0.5", maxSeconds: 12f, weapon: "Hammer");

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.Contains("Core: health 2 -> 0", log);
            HammerAbility smash = avatar.weapon.playerAbilities[0].As<HammerAbility>();
            HammerAbility slam = avatar.weapon.playerAbilities[1].As<HammerAbility>();
            // The Slam leaves the Smash's combo at 0 and its own at 1, matching the inertia loss
            // the hammer tutorial describes.
            Assert.Equal(0, (int)smash.combo);
            Assert.Equal(1, (int)slam.combo);
            Assert.Equal(14 + 4, slam.steps.value);
        }

        [Fact]
        public void HammerAbilitiesShowTheirComboCounter()
        {
            // Only a wait runs, so the combo views are checked as the fight sets them up.
            Play.Run("wait 0.5", maxSeconds: 5f, weapon: "Hammer");

            Assert.True(avatar.weapon.abilityViews[0].hammerInertiaView.gameObject.activeSelf);
            Assert.True(avatar.weapon.abilityViews[1].hammerInertiaView.gameObject.activeSelf);
        }

        [Fact]
        public void SpellbookActionsRefillEachTurnAndSparkBreaksTheScale()
        {
            var (_, log) = Play.Run("ability 3\naim 0 0\nfire\nwait 0.5", maxSeconds: 15f, weapon: "Spellbook");

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            // No second round may start, so the 2 actions and 40 charge are read within the first
            // turn.
            Assert.DoesNotContain("== Round 2", log);
            Assert.Equal(2, (int)avatar.actions);
            Assert.Equal(40, (int)avatar.charge);
        }

        [Fact]
        public async System.Threading.Tasks.Task SpellbookWithAnOddPageLeftOverShufflesOnlyWholeSpreads()
        {
            Play.Run("wait 0.5", maxSeconds: 5f, weapon: "Spellbook");
            var book = (BeastBreaker.Player.Weapons.SpellbookViewController)avatar.weapon;

            // Run, Shuffle and three pages: the last page has no partner, so it starts no spread.
            book.playerAbilities.RemoveAt(5);
            // The check repeats over four shuffles. After each one, view 3 must still show ability
            // 3, so no shuffle moves the page that has no partner.
            for (int i = 0; i < 4; i++)
            {
                await book.ShuffleSpread(false);
                Assert.Equal(book.playerAbilities[3], book.abilityViews[3].ability);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task SpellbookPageTooltipShowsThePageOfTheNewSpread()
        {
            // Hovering and unhovering Ability 3 before the shuffle opens the popup once, so it
            // already holds a page from the first spread.
            Play.Run("wait 2\nhover Ability 3\nunhover Ability 3\nwait 0.5", maxSeconds: 5f, weapon: "Spellbook");
            var book = (BeastBreaker.Player.Weapons.SpellbookViewController)avatar.weapon;

            await book.ShuffleSpread(true);
            PlayerAbilityView page = book.abilityViews[2];
            // OnPointerEnter is called directly after the shuffle. The popup, read through
            // Host.Wire.Get, must carry the new page's data, not the page hovered earlier.
            page.OnPointerEnter(null);
            Assert.Equal(page.ability.abilityData, ((BeastBreaker.UI.PlayerAbilityDetailView)Host.Wire.Get(page, "popup")).abilityData);
        }
    }
}
