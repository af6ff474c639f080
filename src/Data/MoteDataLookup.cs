/*
 * Holds the mote tables: one SparkData per mote kind, mote lists per element and per biome, and
 * drop amount tables indexed by beast level. GetDroppedMoteTypes merges the element and biome
 * lists into one list without repeats. GetMoteDropAmount reads the table that New Game Plus
 * selects, and GetMoteData finds the SparkData for a kind. Nothing is cached, so every call scans
 * the lists again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{
    // Which motes a beast drops and how many. The mote kinds are those listed for the beast's
    // element and for the biome (plus the New Game Plus extras of either), each once, element first.
    // The amount comes from a table by beast level.
    [CreateAssetMenu]
    public class MoteDataLookup : ScriptableObject
    {
        [Serializable]
        public class ElementMotes
        {
            public BeastElementType element;
            public List<Mote> motes = new List<Mote>();
            public List<Mote> newGamePlusMotes = new List<Mote>();
        }

        [Serializable]
        public class BiomeMotes
        {
            public BiomeData biome;
            public List<Mote> motes = new List<Mote>();
            public List<Mote> newGamePlusMotes = new List<Mote>();
        }

        /// <summary>
        /// Matched on SparkData.type; if two entries share a type, GetMoteData returns the first.
        /// </summary>
        public List<SparkData> sparks = new List<SparkData>();
        public List<ElementMotes> elementMotes = new List<ElementMotes>();
        public List<BiomeMotes> biomeMotes = new List<BiomeMotes>();
        public LinearTable moteDropAmounts;
        // Used in New Game Plus when set.
        public LinearTable newGamePlusMoteDropAmounts;

        public SparkData GetMoteData(Mote mote)
        {
            foreach (SparkData spark in sparks)
            {
                if (spark != null && spark.type == mote)
                {
                    return spark;
                }
            }
            return null;
        }

        public int GetMoteDropAmount(int beastLevel, bool isNewGamePlus)
        {
            // Falls back to moteDropAmounts whenever the New Game Plus table is unset.
            LinearTable table = isNewGamePlus && newGamePlusMoteDropAmounts != null ? newGamePlusMoteDropAmounts : moteDropAmounts;
            // A missing table drops nothing, and negative table values are clamped to 0. With a
            // table of 1, 3, 5, level 4 continues the line with a step of 2 and gives 9.
            return table != null ? Mathf.Max(0, table.GetValue(beastLevel)) : 0;
        }

        public List<Mote> GetDroppedMoteTypes(BiomeData biome, BeastIdentity beast, bool isNewGamePlus)
        {
            List<Mote> result = new List<Mote>();
            // A null beast or biome just skips that half, so the result can be empty.
            if (beast != null)
            {
                // Every entry for the element is merged, not only the first, so split entries add
                // up.
                foreach (ElementMotes entry in elementMotes)
                {
                    if (entry != null && entry.element == beast.element.type)
                    {
                        AddAll(result, entry.motes);
                        // Each entry's New Game Plus extras come right after its normal motes.
                        // Example: element lists Earth, Shard and biome lists Shard, Water give
                        // Earth, Shard, Water.
                        if (isNewGamePlus)
                        {
                            AddAll(result, entry.newGamePlusMotes);
                        }
                    }
                }
            }
            if (biome != null)
            {
                foreach (BiomeMotes entry in biomeMotes)
                {
                    if (entry != null && entry.biome == biome)
                    {
                        AddAll(result, entry.motes);
                        if (isNewGamePlus)
                        {
                            AddAll(result, entry.newGamePlusMotes);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the order motes were first seen and drops repeats with a linear Contains check per
        /// mote.
        /// </summary>
        private static void AddAll(List<Mote> result, List<Mote> motes)
        {
            foreach (Mote mote in motes)
            {
                if (!result.Contains(mote))
                {
                    result.Add(mote);
                }
            }
        }
    }
}
