/*
 * Keeps mote and spark counts per spark type in two private dictionaries. ModifyMoteCount is their
 * only writer, and it turns every full set of motes into sparks.
 */
using System;
using System.Collections.Generic;

namespace BeastBreaker.Data
{
    // The avatar's motes and sparks per spark type. Every motesPerSpark motes turn into one spark.
    [Serializable]
    public class AvatarSparkData
    {
        private readonly Dictionary<SparkData, int> motes = new Dictionary<SparkData, int>();
        private readonly Dictionary<SparkData, int> sparks = new Dictionary<SparkData, int>();

        public int GetMoteCount(SparkData spark)
        {
            return motes.TryGetValue(spark, out int count) ? count : 0;
        }

        public int GetSparkCount(SparkData spark)
        {
            return sparks.TryGetValue(spark, out int count) ? count : 0;
        }

        public void ModifyMoteCount(SparkData spark, int amount)
        {
            // Clamped at zero, so taking away more motes than are held never reduces sparks; for
            // example 3 motes minus 5 gives 0.
            int moteCount = Math.Max(0, GetMoteCount(spark) + amount);
            int sparkCount = GetSparkCount(spark);
            // A motesPerSpark of 0 or less skips the conversion, and motes just pile up. With 10
            // per spark, 7 held plus 15 added gives 22: 2 more sparks and 2 motes left.
            if (spark.motesPerSpark > 0)
            {
                sparkCount += moteCount / spark.motesPerSpark;
                moteCount %= spark.motesPerSpark;
            }
            motes[spark] = moteCount;
            sparks[spark] = sparkCount;
        }
    }
}
