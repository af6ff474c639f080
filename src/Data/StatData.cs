/*
 * Serializable pairing of a StatId with an integer amount. One constructor is empty and the other
 * sets both fields.
 */
using System;

namespace BeastBreaker.Data
{
    [Serializable]
    public class StatData
    {
        public StatId id;
        public int amount;

        public StatData()
        {
        }

        public StatData(StatId id, int amount = 0)
        {
            this.id = id;
            this.amount = amount;
        }
    }
}
