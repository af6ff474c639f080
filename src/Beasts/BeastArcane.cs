/*
 * Sorts the child glyph tiles into cores and scales grouped by glyph id, and keeps each core
 * invulnerable while any scale with the same glyph id is alive. Start builds both maps, hooks each
 * scale's death and resurrection and each tile's destruction, then runs UpdateCores once. A
 * scale's death takes it out of the scale groups and reruns UpdateCores. A resurrection only
 * reruns it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class BeastArcane : MonoBehaviour
    {
        // Each glyph can have multiple cores or scales attached to it
        private readonly Dictionary<string, HashSet<BeastCore>>
            cores = new Dictionary<string, HashSet<BeastCore>>();

        /// <summary>
        /// Keyed by the same glyph id as cores. A core is tied to the scales whose key is equal to
        /// its own.
        /// </summary>
        private readonly Dictionary<string, HashSet<BeastScale>>
            scales = new Dictionary<string, HashSet<BeastScale>>();

        private void Start()
        {
            // Includes a GlyphTile on this object itself as well as on its children.
            foreach (GlyphTile tile in gameObject.GetComponentsInChildren<GlyphTile>()) {
                BeastBreakable beastPart = tile.GetComponent<BeastBreakable>();
                // A tile whose BeastBreakable is neither a core nor a scale is only logged, but it
                // still gets the onDestroyed hook below.
                if (beastPart is BeastCore beastCore) {
                    if (cores.TryGetValue(tile.glyph.id, out HashSet<BeastCore> existingCores)) {
                        existingCores.Add(beastCore);
                    }
                    else {
                        cores.Add(tile.glyph.id,
                            new HashSet<BeastCore> {
                                beastCore
                            });
                    }
                }
                else if (beastPart is BeastScale beastScale) {
                    if (scales.TryGetValue(tile.glyph.id, out HashSet<BeastScale> existingScales)) {
                        existingScales.Add(beastScale);
                    }
                    else {
                        scales.Add(tile.glyph.id,
                            new HashSet<BeastScale> {
                                beastScale
                            });
                    }

                    // Only scales are hooked for death and resurrection, because their state is
                    // what decides core invulnerability.
                    beastScale.entity.onDie += OnScaleDie;
                    beastScale.entity.onResurrect += OnScaleResurrect;
                }
                else {
                    Debug.LogWarning($"GlyphTile {tile.name} is not a Core or Scale!", tile);
                }

                // RemoveGlyph unhooks these same handlers, so the subscriptions don't outlive the
                // tile.
                tile.onDestroyed += RemoveGlyph;
            }

            // Runs only after every tile is grouped, so the first count sees every scale of each
            // glyph.
            UpdateCores();
        }

        private void UpdateCores() {
            // For example, a glyph with two scales where one is alive counts 1, so its cores are
            // invulnerable. Once both are dead the count is 0 and the cores become damageable.
            foreach ((string glyphType, HashSet<BeastCore> existingCores) in cores) {
                // A core glyph with no scale group has no scales alive.
                int aliveScales =
                    scales.TryGetValue(glyphType, out HashSet<BeastScale> glyphScales)
                        ? glyphScales.Count(IsScaleAlive) : 0; // See if any of the glyph's scales are alive, if so, it can't be destroyed

                foreach (BeastCore core in existingCores) {
                    bool wasInvulnerable = core.entity.isInvulnerable;
                    core.entity.isInvulnerable = aliveScales > 0;
                    // The display is refreshed on every pass, but the log is written only when the
                    // flag actually flips.
                    core.healthDisplay.UpdateDisplay();
                    if (wasInvulnerable != core.entity.isInvulnerable) {
                        Debug.Log(
                            $"Core with glyph {glyphType} isInvulnerable changed to {core.entity.isInvulnerable}");
                    }
                }
            }
        }

        private static bool IsScaleAlive(BeastScale scale) {
            // The null test also catches destroyed scales, through Unity's overloaded equality.
            return scale != null && scale.entity.isAlive;
        }

        private async Task OnScaleDie(DeathRecord record)
        {
            // If the dying entity has no GlyphTile, the scale stays in its group, but IsScaleAlive
            // still counts it as dead.
            GlyphTile tile = record.targetEntity.GetComponent<GlyphTile>();
            if (tile != null) {
                RemoveGlyph(tile);
            }
            
            UpdateCores();
        }

        private async Task OnScaleResurrect() {
            UpdateCores();
        }

        /// <summary>
        /// Removes the tile's scale from every glyph group, not just its own glyph's group, and
        /// unhooks the handlers that Start attached.
        /// </summary>
        private void RemoveGlyph(GlyphTile tile) {
            Entity entity = tile.GetComponent<Entity>();
            // For a core tile this finds no BeastScale, so no scale group changes.
            BeastScale beastScale = entity.GetComponent<BeastScale>();
            foreach ((string glyphType, HashSet<BeastScale> glyphScales) in scales) {
                glyphScales.Remove(beastScale);
            }
            
            entity.onDie -= OnScaleDie;
            entity.onResurrect -= OnScaleResurrect;
            tile.onDestroyed -= RemoveGlyph;
        }
    }
}
