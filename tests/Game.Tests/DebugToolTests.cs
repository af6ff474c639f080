/*
 * Drives the battle debug panel through scripted runs of Play.Run. Each test opens the panel,
 * picks a tool by one of the index constants below and answers any popups. It then checks the
 * run's log, the returned end condition and scene, or objects still live after the run, such as
 * the beast and the world camera. The constants only work while they match each tool's position in
 * the panel's list, and the first test pins that list by its logged text.
 */
using BeastBreaker;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using BeastBreaker.UI;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The battle debug panel, driven as a designer would: the debug key opens it, "Debug/Choose Tool" picks a tool by
    // its index in the list, "Debug/Submit" answers a popup.
    public class DebugToolTests
    {

        /// <summary>
        /// Positions in the debug tool list, not a contiguous range: only the tools exercised here
        /// are named, and reordering the panel's list shifts every one of them.
        /// </summary>
        private const int InstantWin = 0, ReturnHome = 1, SetAvatarHealth = 2, SetAvatarEssence = 7, AddAvatarStatusEffect = 8,
            SetBeastCondition = 11, KillBeastTile = 14, PlayAnimation = 16, ToggleAttackZoneVisibility = 17;

        [Fact]
        public void TheDebugKeyOpensTheToolListAndInstantWinWinsTheFight()
        {
            // "wait-end" and "confirm-all" carry the run past the scoring screen, so the result
            // holds both the end condition and the Town scene.
            var (result, log) = Play.Run(Open + Choose(InstantWin) + "wait-end\nconfirm-all");

            // Matching the logged list verbatim ties the constants 0, 1 and 2 to the names they
            // stand for.
            Assert.Contains("Debug tools: 0: Instant Win, 1: Return Home, 2: Set Avatar Health", log);
            // The win is a real kill (the core goes from 2 to 0 health), which is why the end
            // condition is BEAST_DIED.
            Assert.Contains("Core: health 2 -> 0", log);
            Assert.Equal(EndCondition.BEAST_DIED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void ReturnHomeGoesToTheMenus()
        {
            // There is no "wait-end" because Return Home leaves at once for the menus, so a
            // 10-second limit is enough.
            var (result, _) = Play.Run(Open + Choose(ReturnHome), maxSeconds: 10f);

            Assert.Equal(SceneID.Menus, result.scene);
            // Leaving for home also clears the selected expedition.
            Assert.Null(GlobalGameData.I.selectedExpedition);
        }

        [Fact]
        public void SetAvatarHealthTakesTheValueFromItsPopup()
        {
            // Submit(5) answers the tool's number popup; the avatar starts at 10 health, so the
            // log reads 10 -> 5.
            var (_, log) = Play.Run(Open + Choose(SetAvatarHealth) + Submit(5) + "wait 1", maxSeconds: 10f);

            Assert.Contains("Avatar(Clone): health 10 -> 5", log);
        }

        [Fact]
        public void SetAvatarEssenceLoadsTheChosenEssence()
        {
            // Choice 3 is Acid: the next slash splashes it over the scales around its first impact.
            var (_, log) = Play.Run(Open + Choose(SetAvatarEssence) + Submit(3) + "ability 1\naim 0 0\nfire\nwait 1", maxSeconds: 10f);

            Assert.Contains("Tile modifiers: Scale -1,-1 AcidEssenceModifier, Scale -1,1 AcidEssenceModifier", log);
        }

        [Fact]
        public void SetBeastConditionBuildsUpTheChosenCondition()
        {
            // Choice 2 is Stun; a buildup of 100 fills it.
            var (_, log) = Play.Run(Open + Choose(SetBeastCondition) + Submit(2) + Submit(100) + "wait 1", maxSeconds: 10f);

            // The logged popup ties choice 2 to Stun, and the component check shows that a buildup
            // of 100 filled the condition.
            Assert.Contains("Debug popup: choose one of 0: Anger, 1: Scar, 2: Stun, 3: Weak", log);
            Assert.NotNull(FightManager.I.beast.GetComponent<StunCondition>());
        }

        [Fact]
        public void AddAvatarStatusEffectLoadsTheChosenEffect()
        {
            // Choice 1 is Hardened: the beast's hit then gives the avatar block.
            var (_, log) = Play.Run(Open + Choose(AddAvatarStatusEffect) + Submit(1) + Submit(3) + "end\nwait 4", maxSeconds: 20f);

            // The second Submit gives the effect a value of 3; "end" passes the turn so the beast
            // attacks, and that hit costs 1 health while block rises from 0 to 1.
            Assert.Contains("with value 3", log);
            Assert.Contains("Avatar(Clone): health 10 -> 9, block 0 -> 1", log);
        }

        [Fact]
        public void KillBeastTileKillsTheClickedPartUntilSwitchedOff()
        {
            // Choosing the tool a second time switches it off, so the second click at (-300, 0)
            // must leave Scale -1,0 untouched.
            string click = "press UI/Click\nwait 0.5\n";
            var (_, log) = Play.Run(Open + Choose(KillBeastTile) + "aim 300 0\n" + click + Choose(KillBeastTile) + "aim -300 0\n" + click, maxSeconds: 10f);

            Assert.Contains("Scale 1,0: health 1 -> 0", log);
            Assert.Contains("Debug tool off: Kill Beast Tile", log);
            Assert.DoesNotContain("Scale -1,0: health", log);
        }

        [Fact]
        public void PlayAnimationListsTheBeastsAttacksAndItPlaysTheChosenOne()
        {
            // Choice 7 is BottomBat; the tiger would plan SideRush against the avatar in the West.
            var (_, log) = Play.Run(Open + Choose(PlayAnimation) + Submit(7) + "wait 6", maxSeconds: 12f, beast: "tiger");

            // The popup lists the tiger's attacks in order, so index 7 must stay BottomBat for the
            // Submit above to pick it.
            Assert.Contains("4: CenterAttack, 5: CenterAttack2, 6: SideRush, 7: BottomBat", log);
            Assert.Contains("Overriding animation: BottomBat", log);
            // The Bat child being active shows the chosen animation actually played, not just that
            // it was logged.
            Assert.True(FightManager.I.beast.transform.Find("Bat").gameObject.activeSelf);
        }

        [Fact]
        public void ToggleAttackZoneVisibilityHidesThenShowsTheDamageZones()
        {
            // GetMask returns the layer's bit; ANDing it with the camera's culling mask gives 0
            // exactly when damage zones are not drawn.
            int damageZones = LayerMask.GetMask("DamageZone");
            Play.Run(Open + Choose(ToggleAttackZoneVisibility) + "wait 0.5", maxSeconds: 10f);
            Assert.Equal(0, FightViewController.I.worldCamera.camera.cullingMask & damageZones);

            // Choosing the tool twice hides the zones and then shows them again, so the bit must
            // be set again.
            Play.Run(Open + Choose(ToggleAttackZoneVisibility) + Choose(ToggleAttackZoneVisibility) + "wait 0.5", maxSeconds: 10f);
            Assert.NotEqual(0, FightViewController.I.worldCamera.camera.cullingMask & damageZones);
        }
    }
}
