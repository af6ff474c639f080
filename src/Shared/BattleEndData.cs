using System;
using System.Collections.Generic;
using BeastBreaker.Data;

namespace BeastBreaker.Shared
{
    // The fight's results, added to the scene data when the fight ends.
    [Serializable]
    public class BattleEndData
    {
        public StatData[] stats = new StatData[0];
        public Dictionary<SparkData, int> motes = new Dictionary<SparkData, int>();
        public EndCondition endCondition;
    }
}
