/*
 * Dispels glyphs hit by an area of effect. Each hit entity that has both a GlyphTile and a
 * BeastScale is killed, and particles, a camera shake and a "Dispelled!" stamp play at its tile
 * center. After a short pause the glyph itself is destroyed. Glyphs are handled one after another,
 * because each one awaits its own death and pause before the loop moves on.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Essences
{
    public class ArcaneEssence : Essence
    {
        [SerializeField] private GameObject particlesPrefab;
        [SerializeField] private float hitPause = .1f;

        [SerializeField] private ShakeDefinition shake;

        protected override async Task OnAoeOverlap(List<Entity> hitEntities)
        {
            foreach (Entity entity in hitEntities)
            {
                if (entity.TryGetComponent(out GlyphTile glyph))
                {
                    if (entity.GetComponent<BeastScale>() == null)
                        continue;
                    await entity.Die(null, false);

                    var tile = entity.GetComponent<Tile>();
                    // Falls back to the entity's transform position when it has no Tile.
                    var particles = Instantiate(particlesPrefab, tile != null ? tile.GetCenter() : entity.transform.position, Quaternion.identity);
                    particles.GetComponent<ParticleSystem>().Play();
                    VoSingleton<WorldCamera>.I.shaker.Shake(shake, 1f);
                    SingletonManager<VoStampManager>.I.Stamp("Dispelled!", Color.magenta, particles.transform.position,
                        VisualSettings.I.genericStamp, restrictBounds: VoSingleton<FightManager>.I.arena.bounds);

                    await Await.Seconds(hitPause);
                    glyph.Destroy();
                }
            }
        }
    }
}
