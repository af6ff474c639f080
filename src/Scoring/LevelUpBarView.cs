using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    // A bar that fills with experience and levels up. Levels come from linearTable, or every
    // xpPerLevel when there is no table. Headless the bar moves to a new value at once; the tick
    // and level-up events still fire for it.
    public class LevelUpBarView : MonoBehaviour
    {
        public LinearTable linearTable;
        public int xpPerLevel;

        // The level reached.
        public event Action<int> onLevelUp;
        // The experience added by one tick of the fill.
        public event Action<int> onGainXpTick;

        private int totalXp;

        public LevelUpValues values { get; private set; }

        public LevelUpValues SetValue(int totalXp)
        {
            this.totalXp = totalXp;
            values = Calculate(totalXp);
            return values;
        }

        public Task AnimateToNewValue(int newTotalXp)
        {
            int startLevel = values.level;
            int gained = newTotalXp - totalXp;
            SetValue(newTotalXp);

            if (gained != 0)
                onGainXpTick?.Invoke(gained);
            for (int level = startLevel + 1; level <= values.level; level++)
                onLevelUp?.Invoke(level);

            return Task.CompletedTask;
        }

        public void SkipAnimation()
        {
        }

        public Task PlayLevelUpAnimation()
        {
            return Task.CompletedTask;
        }

        private LevelUpValues Calculate(int totalXp)
        {
            if (linearTable != null || xpPerLevel <= 0)
                return LevelUpValues.Calculate(totalXp, linearTable);

            int xp = Mathf.Max(0, totalXp);
            return new LevelUpValues
            {
                level = xp / xpPerLevel,
                current = new LevelUpValues.LevelProgress { xp = xp % xpPerLevel, threshold = xpPerLevel },
            };
        }
    }
}
