using System.Collections.Generic;
using BeastBreaker.Data;

namespace BeastBreaker.Shared.StatTracking
{
    // Keeps one StatData per registered id, in registration order.
    public class StatTracker
    {
        private readonly List<StatData> stats = new List<StatData>();

        public IEnumerable<StatData> allStats => stats;

        // Registering an id twice keeps the first entry and its amount.
        public void RegisterStat(StatId id)
        {
            if (Find(id) == null)
            {
                stats.Add(new StatData(id));
            }
        }

        // Adds amount (may be negative); an id that was never registered is registered first.
        public void ModifyStat(StatId id, int amount)
        {
            StatData stat = Find(id);
            if (stat == null)
            {
                stat = new StatData(id);
                stats.Add(stat);
            }
            stat.amount += amount;
        }

        private StatData Find(StatId id)
        {
            foreach (StatData stat in stats)
            {
                if (stat.id == id)
                {
                    return stat;
                }
            }
            return null;
        }
    }
}
