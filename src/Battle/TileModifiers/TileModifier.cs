/*
 * Base for effects attached to one beast part. SetBeastPart parents the modifier to the part,
 * moves it onto the part's position and calls the subclass's StartEvents. Destroying the modifier
 * calls StopEvents. Subclasses can call CreateOverlay to draw a mesh over the part's inner tile.
 */
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using UnityEngine;
using Vodeo.Attributes;
using Vodeo.Localization;

namespace BeastBreaker.Battle.TileModifiers
{
    public abstract class TileModifier : MonoBehaviour
    {
        protected BeastBreakable beastPart;
        public Material uiMaterial;
        public TooltipData tooltipData;
        public bool hideApplyStamp;

        protected bool isRedirectEntity => beastPart.GetComponent<RedirectEntity>() != null;

        public void SetBeastPart(BeastBreakable beastBreakable)
        {
            beastPart = beastBreakable;
            transform.SetParent(beastPart.transform, false);
            transform.position = beastBreakable.transform.position;

            StartEvents();
        }

        private void OnDestroy()
        {
            StopEvents();
        }

        protected void CreateOverlay(MeshGenerator meshGenerator)
        {
            var overlayOutline = beastPart.tile.innerTile.globalOutline;
            // Converts each outline point from world space into the mesh generator's local space
            // before the mesh is built.
            for (var idx = 0; idx < overlayOutline.Count; ++idx)
            {
                overlayOutline[idx] = meshGenerator.transform.InverseTransformPoint(overlayOutline[idx]);
            }

            meshGenerator.outline = overlayOutline;
            meshGenerator.Generate();

            meshGenerator.renderOrder.sortingLayer = beastPart.tile.innerTile.renderOrder.sortingLayer;
            // Uses the inner tile's sorting layer, one order higher, so the overlay draws on top
            // of that tile.
            meshGenerator.renderOrder.orderInLayer = beastPart.tile.innerTile.renderOrder.orderInLayer + 1;
        }

        protected abstract void StartEvents();
        protected abstract void StopEvents();
    }
}
