/*
 * A list entry for one tile modifier. It shows the modifier's short name over a background drawn
 * with the modifier's UI material, and it gives the modifier's tooltip details to the base class
 * when selected.
 */
using BeastBreaker.Battle.Essences;
using BeastBreaker.UI;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vodeo.Attributes;
using Vodeo.Localization;

namespace BeastBreaker.Battle.TileModifiers
{
    public class TileModifierView : ShowTooltipWhenSelected, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] [Cached(CacheMode.SELF)]
        private TextView nameText;
        [SerializeField]
        private Image materialBg;
        private TileModifier tileModifier;

        /// <summary>
        /// Must be called before a tooltip is requested, because GetTooltipDetails reads the stored
        /// modifier.
        /// </summary>
        public void SetData(TileModifier tileModifier)
        {
            this.tileModifier = tileModifier;

            nameText.localizedString = tileModifier.tooltipData.GetShortName();
            materialBg.material = this.tileModifier.uiMaterial;
        }

        protected override TooltipDetail GetTooltipDetails()
        {
            return tileModifier.tooltipData.details;
        }
    }
}
