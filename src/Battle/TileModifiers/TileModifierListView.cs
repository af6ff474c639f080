/*
 * Shows one list entry for each tile-modifier type present on a beast. SetBeast subscribes to the
 * beast's type-added and type-removed events. A dictionary keyed by each modifier's runtime type
 * maps that type to its pooled view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;

namespace BeastBreaker.Battle.TileModifiers
{
    public class TileModifierListView : MonoBehaviour
    {
        [SerializeField] private PrefabPool modifierPool;
        private Dictionary<Type, TileModifierView> views = new Dictionary<Type, TileModifierView>();
        private Beast beast;

        public void SetBeast(Beast beast)
        {
            this.beast = beast;
            beast.onTileModifierTypeAdded += OnTileModifierAdded;
            beast.onTileModifierTypeRemoved += OnTileModifierRemoved;
        }

        private void OnDestroy()
        {
            if (beast == null) return;
            beast.onTileModifierTypeAdded -= OnTileModifierAdded;
            beast.onTileModifierTypeRemoved -= OnTileModifierRemoved;
        }

        private async Task OnTileModifierAdded(TileModifier modifier)
        {
            // Modifiers without tooltip data get no entry. A type that is already listed is not
            // added again, so several modifiers of one type share a single view built from the
            // first one.
            if (modifier.tooltipData == null)
                return;
            if (!views.ContainsKey(modifier.GetType()))
            {
                var tileModifierView = modifierPool.Spawn<TileModifierView>();
                tileModifierView.SetData(modifier);

                views.Add(modifier.GetType(), tileModifierView);

                (tileModifierView.button.group as ToggleButtonGroup).BuildSortedToggleList();
            }
        }

        private async Task OnTileModifierRemoved(TileModifier modifier)
        {
            // Removal works by type: the entry is despawned and forgotten. An event for a type
            // with no entry does nothing.
            if (views.TryGetValue(modifier.GetType(), out TileModifierView view))
            {
                modifierPool.Despawn(view);
                views.Remove(modifier.GetType());
            }
        }
    }
}
