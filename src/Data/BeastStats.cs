using System;
using BeastBreaker.Resources;

namespace BeastBreaker.Data
{
    // A trait that makes one condition harder (strength) or easier (weakness) to build up.
    [Serializable]
    public class BeastConditionModifier
    {
        public BeastConditionType conditionType;
    }

    // The stats of one beast in one fight. level sets the condition buildup caps and the score;
    // strength is the damage of an attack; defense is how many tiles regrow each turn; aggro is
    // the size of the rampage counter. The tracking phase normally supplies them; built from a
    // level alone, strength, defense and aggro all start at that level.
    [Serializable]
    public class BeastStats
    {
        public Resource level { get; private set; }
        public Resource strength { get; private set; }
        public Resource defense { get; private set; }
        public Resource aggro { get; private set; }
        public BeastConditionModifier strengthModifier;
        public BeastConditionModifier weaknessModifier;

        public BeastStats(BeastIdentity identity, int level)
        {
            this.level = new Resource(level);
            strength = new Resource(level);
            defense = new Resource(level);
            aggro = new Resource(level);
        }
    }
}
