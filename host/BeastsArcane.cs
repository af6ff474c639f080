using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using UnityEngine;

namespace Host
{
    // The starter beast with glyph scales (--beast arcane): its core and the scale north-west of it carry the same
    // glyph, and the beast's BeastArcane keeps the core invulnerable while that scale lives.
    public static partial class Beasts
    {
        public static GameObject Arcane(GameObject beastObj)
        {
            ArcaneGlyphsData glyphs = ScriptableObject.CreateInstance<ArcaneGlyphsData>();
            glyphs.glyphs = new[] { new ArcaneGlyphsData.GlyphData { id = "Eye", sprite = new Sprite() } };
            beastObj.AddComponent<BeastArcane>();
            foreach (string name in new[] { "Core", "Scale -1,1" })
            {
                GlyphTile glyph = beastObj.transform.Find("Bone/" + name).gameObject.AddComponent<GlyphTile>();
                glyph.arcaneGlyphsData = glyphs;
                glyph.glyphId = "Eye";
            }
            // The core's health display shows its glyph, in colour while it is shielded.
            BeastCore core = beastObj.GetComponentInChildren<BeastCore>(true);
            core.healthDisplay = core.gameObject.Add<BeastHealthDisplay>("Health Display");
            Wire.Fill(core.healthDisplay.gameObject);
            return beastObj;
        }
    }
}
