/*
 * Each time the beast finishes setup, places copies of the tile modifier on up to amount random
 * scales. It first removes the ones this effect placed earlier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle.TileModifiers;

namespace BeastBreaker.Player.Armor {
    public class BonusTileEffect : ArmorEffect {
        [SerializeField] private TileModifier tileModifierPrefab;
        [SerializeField] private int amount = 1;

        private readonly List<BeastScale> scales = new List<BeastScale>();
        public override void StartListeners() {
            VoSingleton<FightManager>.I.beast.onPostSetup += OnPostSetup;
        }

        public override void StopListeners() {
            // Unsubscribing is skipped when the fight manager or its beast no longer exists, so
            // stopping during teardown doesn't throw.
            if (VoSingleton<FightManager>.I != null && VoSingleton<FightManager>.I.beast != null) {
                VoSingleton<FightManager>.I.beast.onPostSetup -= OnPostSetup;
            }
        }

        private async Task OnPostSetup() {
            foreach (BeastScale scale in scales) {
                scale.RemoveTileModifier(tileModifierPrefab.GetType());
            }
            scales.Clear();
            if (VoSingleton<FightManager>.I.beast.allScales.Count > 0) {
                HashSet<BeastScale> pickupScales = new HashSet<BeastScale>(VoSingleton<FightManager>.I.beast.allScales);
                pickupScales.ExceptWith(VoSingleton<FightManager>.I.beast.poppedScales);
                // Candidates are unpopped scales with no tile modifier at all. For example, 10
                // scales with 3 popped and 2 already modified leave 5 candidates, and amount 1
                // picks one of them.
                pickupScales.RemoveWhere(x => x.tileModifierCount > 0);
                for (int i = 0; i < amount && pickupScales.Count > 0; i++) {
                    BeastScale scale = VoHelp.PickRandom(pickupScales);
                    // Removed so the same scale can't be picked twice. The loop also stops early
                    // once candidates run out.
                    pickupScales.Remove(scale);
                    scale.AddTileModifier(Instantiate(tileModifierPrefab, scale.transform, false));
                    scales.Add(scale);
                }
            }
        }
    }
}
