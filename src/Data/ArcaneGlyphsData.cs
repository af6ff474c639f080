/*
 * Maps glyph ids to sprites. GetGlyph scans the array in order, skips null entries and returns the
 * first glyph whose id matches.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Data
{
    public class ArcaneGlyphsData : ScriptableObject
    {
        [Serializable]
        public class GlyphData
        {
            public string id;
            public Sprite sprite;
        }

        public GlyphData[] glyphs = new GlyphData[0];

        // Null when no glyph has the id.
        public GlyphData GetGlyph(string id)
        {
            foreach (GlyphData glyph in glyphs)
            {
                // With duplicate ids the earlier entry wins.
                if (glyph != null && glyph.id == id)
                {
                    return glyph;
                }
            }
            return null;
        }
    }
}
