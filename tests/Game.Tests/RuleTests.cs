/*
 * Checks core game classes directly, mostly on objects built inside the test rather than inside a
 * running fight. Asynchronous members are awaited so each test can inspect the state and event
 * counts between steps. The two ability-effect tests need a live avatar and weapon, so SlashEffect
 * first starts a short fight and then attaches the effect to the first ability of the avatar's
 * weapon. Later calls in those tests read FightManager.I, which holds that fight.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Arenas;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Ability.Effects;
using BeastBreaker.Resources;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The rules of the game's own core classes that the fight rests on.
    public class RuleTests
    {
        [Fact]
        public async Task ResourceStopsAtZeroAndMaxAndTellsALossFromAPushPastZero()
        {
            // Gaining 5 only reaches 3, which shows that 3 is the cap.
            var resource = new Resource(2, 3);
            int lost = 0, becameZero = 0, pushedZero = 0;
            resource.onLose += record => { lost++; };
            resource.onBecomeZero += record => { becameZero++; };
            resource.onPushedZero += record => { pushedZero++; };

            await resource.Gain(5);
            Assert.Equal(3, resource.amount);
            Assert.True(resource.isAtMax);

            await resource.Lose(3);
            // Losing 3 from 3 reaches zero exactly once, and since nothing was pushed past it,
            // pushedZero stays 0.
            Assert.Equal((1, 0), (becameZero, pushedZero));
            // A Lose that lowers nothing is no loss, but it still pushes past zero.
            await resource.Lose(1);
            Assert.Equal(0, resource.amount);
            // lost is still 1: the second Lose, at 0, raised only onPushedZero, and the amount
            // stayed at 0.
            Assert.Equal((1, 1), (lost, pushedZero));
        }

        [Fact]
        public async Task AsyncCallbackAwaitsEveryHandlerInTurn()
        {
            var callback = new AsyncCallback<int>();
            var order = new List<string>();
            var gate = new TaskCompletionSource<bool>();
            callback += async value => { order.Add("first " + value); await gate.Task; order.Add("first done"); };
            callback += value => order.Add("second " + value);

            // The first handler stops at the gate, so Invoke returns a pending task after
            // recording only "first 7".
            Task invoke = callback.Invoke(7);
            Assert.Equal(new[] { "first 7" }, order);
            gate.SetResult(true);
            // The second handler runs only after the first one finishes, giving first 7, first
            // done, second 7.
            await invoke;
            Assert.Equal(new[] { "first 7", "first done", "second 7" }, order);
        }

        [Fact]
        public void LevelUpValuesWalkTheTableAndItsLastStep()
        {
            LinearTable table = ScriptableObject.CreateInstance<LinearTable>();
            table.values = new List<int> { 100, 150 };

            // 100 and 150 take two levels; the table then goes on in steps of 50 (200 for the third).
            LevelUpValues values = LevelUpValues.Calculate(430, table);
            // Trace: 430 - 100 = 330 and 330 - 150 = 180, which uses up both table entries. The
            // next threshold repeats the last step: 150 + 50 = 200, and 180 is below it.
            Assert.Equal(2, values.level);
            Assert.Equal((180, 200), (values.current.xp, values.current.threshold));
            // With maxLevel 1, the same xp stops at level 1.
            Assert.Equal(1, LevelUpValues.Calculate(430, table, maxLevel: 1).level);
        }

        [Fact]
        public void ArenaBoundsRunFromBottomToTopAndHoldTheCentre()
        {
            Arena arena = new GameObject("Arena").AddComponent<Arena>();
            arena.topWall = new GameObject("Top").AddComponent<BoxCollider2D>();
            arena.bottomWall = new GameObject("Bottom").AddComponent<BoxCollider2D>();
            arena.leftWall = new GameObject("Left").AddComponent<BoxCollider2D>();
            // SetArenaSize is called only after all four walls are assigned.
            arena.rightWall = new GameObject("Right").AddComponent<BoxCollider2D>();
            arena.SetArenaSize(1000);

            // yMin must be the bottom edge and yMax the top, so the bounds are not flipped.
            Assert.Equal((arena.bottom, arena.top), (arena.bounds.yMin, arena.bounds.yMax));
            Assert.True(arena.bounds.Contains(Vector2.zero));
        }

        [Fact]
        public async Task AnEntityEnabledByATurnStartHandlerLeavesTheTurnLoopRunning()
        {
            Entity first = new GameObject("First").AddComponent<Entity>();
            first.team = EntityTeam.BEAST_3;
            Entity second = null;
            // The handler creates a new Entity while StartTurnForTeam is already looping over
            // entities; the await must still complete.
            first.onTurnStart += () => { second = new GameObject("Second").AddComponent<Entity>(); };

            await Entity.StartTurnForTeam(EntityTeam.BEAST_3);
            Assert.NotNull(second);
            // Both entities are deactivated so that no active Entity from this test is left for
            // the tests that follow.
            first.gameObject.SetActive(false);
            second.gameObject.SetActive(false);
        }

        // An ability effect that no built ability carries, added to the slash of a started fight.
        private static T SlashEffect<T>() where T : PlayerAbilityEffect
        {
            // Half a second of play is enough for FightManager.I to hold an avatar with its
            // weapon.
            Play.Run("wait 0.5", maxSeconds: 5f);
            PlayerAbility slash = FightManager.I.avatar.weapon.playerAbilities[0];
            T effect = slash.gameObject.AddComponent<T>();
            // The effect is bound to the ability's first event, as it would be on a slash built
            // with it.
            effect.Initialize(slash.events[0]);
            return effect;
        }

        [Fact]
        public async Task ModifyRemainingStepsMovesTheTotalDistanceByTheChangeOnly()
        {
            var effect = SlashEffect<ModifyRemainingStepsEffect>().Set("op", ModifyOp.Subtract).Set("value", new VariableReference(2));
            Projectile projectile = FightManager.I.avatar.loadedProjectiles[0];
            projectile.stepsRemaining = 5;
            // The distance is stored as 10 steps, deliberately out of line with 5 remaining steps,
            // to show what the effect changes.
            projectile.totalDistance = 10 * GameSettings.I.stepSize;

            await effect.OnAbilityStart();
            Assert.Equal(3, projectile.stepsRemaining);
            // 5 - 2 = 3 steps, and the distance loses just 2 steps, going from 10 to 8. It is not
            // rebuilt from the 3 steps left.
            Assert.Equal(8 * GameSettings.I.stepSize, projectile.totalDistance);
        }

        [Fact]
        public async Task ModifyAbilityCounterChangesTheCounterInTheAbilitysVariableData()
        {
            var effect = SlashEffect<ModifyAbilityCounterEffect>().Set("operation", ModifyOp.Add)
                .Set("counter", new VariableReference(VariableReference.Mode.AbilityCounter) { id = "hits" });
            AbilityVariableData data = ScriptableObject.CreateInstance<AbilityVariableData>();
            data.counters.Add(new AbilityCounter { id = "hits", startValue = 1 });
            // The new data replaces the ability's own variable data, so the counter the effect
            // changes is the one the test holds.
            FightManager.I.avatar.weapon.playerAbilities[0].variableData = data;

            await effect.OnAbilityStart();
            // The counter starts at 1 and reads 2 after one ability start.
            Assert.Equal(2, data.counters[0].value);
        }
    }
}
