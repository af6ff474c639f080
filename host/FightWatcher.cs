using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Player;
using BeastBreaker.Player.Weapons;

namespace Host
{
    // Prints what happens in the fight, as a player watching the screen would see it: rounds, the beast's plan,
    // conditions and shaded tiles, the rampage counter, the avatar's moves and trail, stats, actions, ammo and status
    // effects, the tiles' modifiers, the motes lying in the arena, every change of health or block, and the lose
    // screen's result.
    public class FightWatcher
    {
        private readonly TextWriter output;
        private readonly Dictionary<Entity, (int health, int block)> seen = new Dictionary<Entity, (int, int)>();
        private int round = -1;
        private string plan;
        private int rampage = -1;
        private bool shooting;
        private bool grinding;
        private int actions = -1;
        private int ammo = -1;
        private int motes;
        private readonly Dictionary<Entity, bool> alive = new Dictionary<Entity, bool>();
        private string stats;
        private string tiles = "";
        private string conditions = "";
        private string result;
        private int shaded;
        private readonly Loadout.StatusWatcher statuses = new Loadout.StatusWatcher();

        public FightWatcher(TextWriter output)
        {
            this.output = output;
        }

        public void Update()
        {
            FightManager fight = FightManager.I;
            if (fight == null || fight.beast == null || fight.flee == null)
            {
                return;
            }
            if (fight.fullTurnCount != round)
            {
                round = fight.fullTurnCount;
                output.WriteLine($"== Round {round + 1}");
            }
            if (fight.beast.brain.plan != plan)
            {
                plan = fight.beast.brain.plan;
                output.WriteLine($"Beast plan: {plan}");
            }
            if (fight.flee.amount != rampage)
            {
                rampage = fight.flee.amount;
                output.WriteLine($"Rampage counter: {rampage}/{fight.flee.max}");
            }
            if (fight.avatar != null && fight.avatar.projectile.isBeingShot != shooting)
            {
                shooting = fight.avatar.projectile.isBeingShot;
                UnityEngine.Vector3 at = fight.avatar.transform.position;
                // The trail drawn behind the avatar: its newest point, back to its oldest.
                UnityEngine.LineRenderer trail = fight.avatar.GetComponentInChildren<BeastBreaker.Rendering.ProjectileTrail>().line;
                string Point(UnityEngine.Vector3 p) => $"({p.x:0}, {p.y:0})";
                string ends = trail.positionCount > 0 ? $" from {Point(trail.GetPosition(0))} back to {Point(trail.GetPosition(trail.positionCount - 1))}" : "";
                output.WriteLine(shooting ? $"Avatar sets off from {Point(at)}" : $"Avatar stops at {Point(at)}, its trail {trail.positionCount} points{ends}");
            }
            if (fight.avatar != null && fight.avatar.projectile.isGrinding != grinding)
            {
                grinding = fight.avatar.projectile.isGrinding;
                UnityEngine.Vector3 at = fight.avatar.transform.position;
                output.WriteLine(grinding ? $"Avatar starts grinding at ({at.x:0}, {at.y:0})" : $"Avatar stops grinding at ({at.x:0}, {at.y:0})");
            }
            // The beast's tiles whose shaders are on (they switch on when the fight starts).
            int on = fight.beast.GetComponentsInChildren<BeastBreaker.Rendering.BeastShaders>().Count(shaders => shaders.enabled);
            if (on != shaded)
            {
                shaded = on;
                output.WriteLine($"Beast shaders on: {on} tiles");
            }
            // The beast's condition buildups, and the conditions in force with the turns they have left.
            string held = string.Join(", ", fight.beast.GetComponents<BeastBreaker.Beasts.Conditions.BeastCondition>().Select(c => $"{c.conditionType} ({(int)c.duration} left)")
                .Concat(System.Enum.GetValues<BeastBreaker.Data.BeastConditionType>().Where(t => fight.beast.GetConditionBuildup(t)?.amount > 0).Select(t => $"{t} buildup {fight.beast.GetConditionBuildup(t)}")));
            if (held != conditions)
            {
                conditions = held;
                output.WriteLine($"Beast conditions: {(held.Length > 0 ? held : "none")}");
            }
            // The avatar's stats as the fight uses them (armor and statuses change them): steps are for 100 base steps,
            // essence bounces is the cap on essence activations per ability.
            if (fight.avatar != null && round >= 0)
            {
                Avatar avatar = fight.avatar;
                string now = $"Avatar stats: max actions {avatar.actions.max}, charge {avatar.charge.amount}/{avatar.charge.max}, steps {avatar.avatarSteps.Calculate(100)}%, "
                    + $"projectile steps {avatar.projectileSteps.Calculate(100)}%, pickup radius {avatar.GetComponent<BeastBreaker.Pickups.PickupCollector>().pickupRadius}, "
                    + $"essence bounces {avatar.essenceActivations.Calculate(avatar.essence != null ? avatar.essence.numBounces : 3)}";
                if (now != stats)
                {
                    stats = now;
                    output.WriteLine(now);
                }
            }
            // The modifiers on the beast's tiles (bonus tiles, weak points, cracks, essences), by the part they sit on.
            string onTiles = string.Join(", ", fight.beast.GetComponentsInChildren<BeastBreaker.Battle.TileModifiers.TileModifier>().Select(m => $"{m.transform.parent.name} {m.GetType().Name}"));
            if (onTiles != tiles)
            {
                tiles = onTiles;
                output.WriteLine($"Tile modifiers: {(onTiles.Length > 0 ? onTiles : "none")}");
            }
            statuses.Update(fight.avatar, output);
            // The avatar's actions left (a trigger on the shark gives one back).
            if (fight.avatar != null && round >= 0 && fight.avatar.actions.amount != actions)
            {
                actions = fight.avatar.actions.amount;
                output.WriteLine($"Avatar actions: {actions}");
            }
            // The bow's arrows in hand.
            if (fight.avatar != null && round >= 0 && fight.avatar.weapon is BowViewController && fight.avatar.ammo.amount != ammo)
            {
                ammo = fight.avatar.ammo.amount;
                output.WriteLine($"Avatar ammo: {ammo}");
            }
            int lying = UnityEngine.Object.FindObjectsOfType<BeastBreaker.Pickups.MotePickup>().Length;
            if (lying != motes)
            {
                motes = lying;
                output.WriteLine($"Motes lying: {motes}");
            }
            // The lose screen's result line, once the fight is over.
            BeastBreaker.Scoring.ScoringLoseView lose = fight.endCondition == EndCondition.NOT_APPLICABLE ? null : UnityEngine.Object.FindObjectsOfType<BeastBreaker.Scoring.ScoringLoseView>().FirstOrDefault();
            if (lose != null && ((Galnefen.Localization.TextView)lose.Get("resultText")).text is string line && line != result)
            {
                result = line;
                output.WriteLine($"Lose screen: {result}");
            }
            foreach (Entity entity in Entity.allEntities.ToArray())
            {
                (int health, int block) now = (entity.health.amount, entity.block.amount);
                if (seen.TryGetValue(entity, out var before) && before != now)
                {
                    output.WriteLine($"{entity.name}: health {before.health} -> {now.health}, block {before.block} -> {now.block}");
                }
                // A death that no health change shows: a part without health (an invulnerable barrier) falling.
                else if (alive.TryGetValue(entity, out bool was) && was && !entity.isAlive)
                {
                    output.WriteLine($"{entity.name} falls");
                }
                alive[entity] = entity.isAlive;
                seen[entity] = now;
            }
        }
    }
}
