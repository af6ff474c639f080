using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Player;

namespace Host
{
    // Prints what happens in the fight, as a player watching the screen would see it: rounds, the beast's plan,
    // the rampage counter, and every change of health or block.
    public class FightWatcher
    {
        private readonly TextWriter output;
        private readonly Dictionary<Entity, (int health, int block)> seen = new Dictionary<Entity, (int, int)>();
        private int round = -1;
        private string plan;
        private int rampage = -1;
        private bool shooting;
        private bool grinding;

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
                output.WriteLine(shooting ? $"Avatar sets off from ({at.x:0}, {at.y:0})" : $"Avatar stops at ({at.x:0}, {at.y:0})");
            }
            if (fight.avatar != null && fight.avatar.projectile.isGrinding != grinding)
            {
                grinding = fight.avatar.projectile.isGrinding;
                UnityEngine.Vector3 at = fight.avatar.transform.position;
                output.WriteLine(grinding ? $"Avatar starts grinding at ({at.x:0}, {at.y:0})" : $"Avatar stops grinding at ({at.x:0}, {at.y:0})");
            }
            foreach (Entity entity in Entity.allEntities.ToArray())
            {
                (int health, int block) now = (entity.health.amount, entity.block.amount);
                if (seen.TryGetValue(entity, out var before) && before != now)
                {
                    output.WriteLine($"{entity.name}: health {before.health} -> {now.health}, block {before.block} -> {now.block}");
                }
                seen[entity] = now;
            }
        }
    }
}
