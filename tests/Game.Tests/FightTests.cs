/*
 * Runs scripted fights end to end and checks the log, the returned result or the live FightManager
 * afterwards. The checks cover start-up, slashes and shots, each way a fight ends, the scoring
 * screen and aiming. A few tests build a component on a bare GameObject instead of running a
 * fight. Others hook EngineLoop.onUpdate to watch state during a run, and unhook in a finally
 * block so the handler cannot leak into later tests.
 */
using System;
using System.Collections.Generic;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Scoring;
using BeastBreaker.Shared;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FightTests
    {
        [Fact]
        public void BattleSceneStartsThroughBattleSetupAndReachesThePlayersTurn()
        {
            // An empty script only lets start-up play out within 8 seconds, and the fight is still
            // on when the run ends.
            var (result, log) = Play.Run("", maxSeconds: 8f);

            // Matched verbatim against the text as it is logged.
            Assert.Contains("Beginning to bootstrop Battle scene in BattleSetup", log);
            Assert.Contains("[Battle] Phase: Resolve Avatar Turn", log);
            Assert.Null(result.scene);
        }

        [Fact]
        public void SwordSlashBreaksTheScaleInItsPathAndTheBeastsAttackHitsTheAvatar()
        {
            // One slash aimed at the centre breaks Scale -1,0 and stops short of the core; "end"
            // then lets the beast hit for 1 while the avatar has no block.
            var (_, log) = Play.Run("ability 1\naim 0 0\nfire\nend\nwait 6", maxSeconds: 30f);

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.DoesNotContain("Core: health", log);
            Assert.Contains("Avatar(Clone): health 10 -> 9, block 0 -> 0", log);
        }

        [Fact]
        public void EmptyRampageCounterMakesTheBeastFlee()
        {
            // At level 1 the counter starts at 1, and two turns without damage empty it to 0/1,
            // which makes the beast flee.
            var (result, log) = Play.Run("end\nend\nwait-end\nconfirm-all");

            Play.AssertInOrder(log, "Rampage counter: 0/1", "Lose screen: The beast got away.");
            Assert.Equal(EndCondition.BEAST_FLED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void ConfirmBeforeTheRevealDoesNotCloseTheScoringScreen()
        {
            // The first confirm falls in the screen's half-second wait before its reveal.
            var (result, log) = Play.Run("end\nend\nwait-end\nwait 0.7\nconfirm\nwait 20\nconfirm");

            // The order check proves the Town transition follows the second confirm, so the early
            // one was ignored.
            Play.AssertInOrder(log, "> wait 20", "> confirm", "Transition to scene Town");
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void ShowingTheWinScreenAgainScoresEachCategoryOnce()
        {
            var root = new GameObject("Stats");
            // The holder is inactive while its StatsListView is added and Host.Wire.Fill runs on
            // it.
            root.SetActive(false);
            StatsListView stats = root.AddComponent<StatsListView>();
            Host.Wire.Fill(root);
            var battle = new BattleEndData { stats = new[] { new StatData(StatId.CoresDestroyed, 1), new StatData(StatId.RoundsVsPar, 4) } };
            var tracking = new TrackingData { beastStats = new BeastStats(null, 1) };

            // Each SetData is a Show of the win screen; the second one counts its own three categories alone.
            stats.SetData(battle, tracking);
            stats.Skip();
            stats.SetData(battle, tracking);
            stats.Skip();

            // 100 for level 1, plus 1 for one core, plus 4 for four rounds under par, gives 105; a
            // double count would give 210. The pool holding 3 views shows each category's view
            // appears once.
            Assert.Equal(105, stats.score.amount);
            Assert.Equal(3, ((PrefabPool)Host.Wire.Get(stats, "statViewPool")).GetAll<StatView>().Count);
        }

        [Fact]
        public void KillingTheVitalCoreWinsAndAwardsRenown()
        {
            // Two slashes per turn over two turns reach the core, which has 2 health.
            string turn = "ability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\n";
            var (result, log) = Play.Run(turn + turn + "wait-end\nconfirm-all");

            Assert.Equal(EndCondition.BEAST_DIED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
            // 100 x level 1 + 1 core + 4 rounds under par, +50% for the new sword = 158.
            Assert.Contains("Estimated total renown: 105 renown + 50% weapon bonus = 158 renown", log);
            Assert.Equal(158, GlobalGameData.I.avatarData.renownExp);
        }

        [Fact]
        public void AvatarKilledByTheBeastLosesTheFight()
        {
            // The avatar falls in the round that would empty the rampage counter: a death, not a flight.
            var (result, log) = Play.Run("end\nend\nend\nend\nwait-end\nconfirm-all", level: 3);

            // At level 3 the beast hits for 3 each round (10, 7, 4, 1), and the counter empties to
            // 0/3 before the fourth hit takes the last point.
            Play.AssertInOrder(log, "Rampage counter: 0/3", "Avatar(Clone): health 1 -> 0", "Lose screen: You were knocked out.");
            Assert.Equal(EndCondition.AVATAR_DIED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void AbandoningFromThePauseMenuEndsTheFight()
        {
            // The 6-second wait lets the fight reach the player's turn before the pause menu is
            // opened.
            var (result, _) = Play.Run("wait 6\npress UI/Menu\nclick Abandon\nwait-end\nconfirm-all");

            Assert.Equal(EndCondition.ABANDONED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void AFightThePlayerDidNotStartOpensWithTheAmbush()
        {
            var (_, log) = Play.Run("", maxSeconds: 8f, intro: "ambush");

            Assert.Contains("Beast plan: IntroAmbush", log);
            Assert.Contains("Banner: AMBUSHED - by a Shard Starter Beast", log);
        }

        [Fact]
        public void ShotAimedAwayFromTheBeastOnlyMeetsTheWall()
        {
            var (_, log) = Play.Run("ability 1\naim -1800 500\nfire\nwait 2", maxSeconds: 12f);

            // Straight up to the top wall (the arena's top edge is at 2000), and back a little from it.
            var stop = System.Text.RegularExpressions.Regex.Match(log, @"Avatar stops at \((-?\d+), (-?\d+)\)");
            // An unchanged x of -1800 means the shot went straight up; a y below the wall at 2000
            // allows for the step back from it.
            Assert.Equal("-1800", stop.Groups[1].Value);
            Assert.InRange(int.Parse(stop.Groups[2].Value), 1500, 1950);
            // Only the log after "> fire" is searched, so earlier mentions of scales cannot count
            // as a hit.
            Assert.DoesNotContain("Scale", log.Substring(log.IndexOf("> fire")));
        }

        [Fact]
        public void AShotFlowsAtTheGamesTimeRate()
        {
            Play.Run("ability 1\naim -1800 500\nfire\nwait 2", maxSeconds: 12f);

            // The game's 1.5 seconds a second times the shot's time factor of 1: about 0.22s up to the wall
            // (at 1.5 plus 1 it took 0.13s).
            var path = BeastBreaker.FightManager.I.avatar.projectile.movePath.history;
            // The last entry in the path history is the time the shot reached the wall.
            Assert.InRange(path[path.Count - 1].time, 0.2f, 0.24f);
        }

        [Fact]
        public void DeselectingTheSlashTellsTheUnreadyListenersWhichAbilityEnded()
        {
            PlayerAbility readied = null;
            var unreadied = new List<PlayerAbility>();
            Action listen = () =>
            {
                // The null check on readied means the handler subscribes only once, on the first
                // frame an ability is readied.
                if (readied == null && FightManager.I != null && FightManager.I.avatar != null && FightManager.I.avatar.readiedAbility != null)
                {
                    readied = FightManager.I.avatar.readiedAbility;
                    FightManager.I.avatar.onAbilityUnready += ability => unreadied.Add(ability);
                }
            };
            EngineLoop.onUpdate += listen;
            try
            {
                // Pressing hotkey 1 again while the Slash is readied deselects it.
                Play.Run("ability 1\nwait 0.2\npress Battle/Ability Hotkey 1\nwait 0.5", maxSeconds: 10f);
            }
            finally
            {
                EngineLoop.onUpdate -= listen;
            }

            Assert.NotNull(readied);
            // Exactly one unready event is expected, carrying the same ability that was readied.
            Assert.Equal(new[] { readied }, unreadied);
        }

        [Fact]
        public void AimingAtTheScaleLeavesTheDistanceBeyondTheHitForTheBounce()
        {
            Play.Run("ability 1\naim 0 100\nwait 0.5", maxSeconds: 4f);

            var projectile = FightManager.I.avatar.projectile;
            // aimData is private, so it is read with Host.Wire.Get.
            var aim = (BeastBreaker.Player.AimData)Host.Wire.Get(projectile, "aimData");
            // Steps remaining times the step size is the slash's full length, about 2000.
            float total = projectile.stepsRemaining * GameSettings.I.stepSize;
            // The preview ends about 1300 along the 2000 of the slash, where the edge ray meets the scale.
            Assert.InRange(aim.remainingDist, total - (aim.end - aim.start).magnitude - 5, total - (aim.end - aim.start).magnitude + 5);
        }

        [Fact]
        public void AimingOffTheScreenCancelsTheShot()
        {
            var (_, log) = Play.Run("ability 1\naim -1800 3000\nfire\nwait 2", maxSeconds: 12f);

            Assert.Contains("Canceled ability \"Slash\"", log);
            Assert.DoesNotContain("Avatar sets off", log);
        }
    }
}
