/*
 * Editor-set settings of a biome: shadow color, arena background, health multipliers, music tracks
 * and a table that maps beast elements to appearance data. GetBeastAppearance scans that table in
 * order and returns the appearance of the first matching entry.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    public class BiomeData : ScriptableObject
    {
        [Serializable]
        public class ElementAppearance
        {
            public BeastElementType element;
            public BeastAppearanceData appearance;
        }

        public Color shadowColor = Color.black;
        public AssetReferenceGameObject arenaBackground = new AssetReferenceGameObject("");
        /// <summary>
        /// The three multipliers default to 1.
        /// </summary>
        public float healthModifier = 1f;
        public float nonVitalHealthModifier = 1f;
        public float newGamePlusCoreHealthModifier = 1f;
        public MusicTrack musicTrack;
        public MusicTrack winTrack;
        public MusicTrack loseTrack;
        public ElementAppearance[] beastAppearances = new ElementAppearance[0];

        // Null when the biome has no appearance for the element (FightManager only warns then).
        public BeastAppearanceData GetBeastAppearance(BeastElementType element)
        {
            // If two entries share an element the earlier wins. A matching entry whose appearance
            // is unset also gives null, the same result as no entry.
            foreach (ElementAppearance entry in beastAppearances)
            {
                if (entry != null && entry.element == element)
                {
                    return entry.appearance;
                }
            }
            return null;
        }
    }
}
