namespace BeastBreaker.Data
{
    // Where a total of experience lands on a level table. Level 0 needs table value 0 to reach
    // level 1, level 1 needs table value 1 more to reach level 2, and so on; current holds the
    // experience gathered inside the current level and the amount that level needs.
    public struct LevelUpValues
    {
        public struct LevelProgress
        {
            public int xp;
            public int threshold;
        }

        public int level;
        public LevelProgress current;

        // maxLevel < 0 means no cap; at the cap the remaining experience stays in current.xp.
        public static LevelUpValues Calculate(int totalXp, LinearTable table, int maxLevel = -1)
        {
            int level = 0;
            int xp = totalXp < 0 ? 0 : totalXp;
            int threshold = table != null ? table.GetValue(0) : 0;
            while (threshold > 0 && xp >= threshold && (maxLevel < 0 || level < maxLevel))
            {
                xp -= threshold;
                level++;
                threshold = table.GetValue(level);
            }
            return new LevelUpValues
            {
                level = level,
                current = new LevelProgress { xp = xp, threshold = threshold },
            };
        }
    }
}
