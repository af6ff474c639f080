/*
 * Adds an acid tile modifier to beast parts caught in an area-of-effect overlap: each entity with
 * a BeastBreakable that is alive and not the beast core gets its own new copy of the modifier
 * prefab.
 */
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Records;
using BeastBreaker.Beasts.Parts;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Vodeo.Attributes;

namespace BeastBreaker.Battle.Essences
{
    public class AcidEssence : Essence
    {
        [SerializeField] private AcidEssenceModifier modifierPrefab;

        protected override async Task OnAoeOverlap(List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                var beastPart = entity.GetComponent<BeastBreakable>();
                if (beastPart == null) continue;
                // Parts that already report this modifier are skipped, so repeated hits do not
                // stack it.
                if(!beastPart.HasTileModifier(modifierPrefab) && entity.isAlive && !entity.isBeastCore)
                {
                    var newModifier = Instantiate(modifierPrefab);
                    beastPart.AddTileModifier(newModifier);
                }
            }
        }
    }
}
