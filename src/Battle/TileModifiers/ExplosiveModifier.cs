using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// This modifier makes the tile explode when hit, damaging everything in the area.
    /// </summary>
    public class ExplosiveModifier : BaseBonusModifier
    {
        [SerializeField] AreaOfEffect aoePrefab;
        [SerializeField] int damage = 1;

        protected override async Task OnDamaged(DamageRecord record)
        {
            // Ignore hits from companions
            if (record.attacker is BattleCompanion)
                return;
            
            if (isResolved)
                return;
            
            await base.OnDamaged(record);
            
            var aoe = Instantiate(aoePrefab);

            // The impact record may be null, e.g. for damage with no physical hit.
            aoe.impact = record.ImpactRecord;

            // If we had an impact, place the explosion there
            if (aoe.impact != null)
            {
                aoe.transform.position = record.ImpactRecord.pos;
                // Orients the blast along the incoming direction.
                aoe.transform.up = record.ImpactRecord.preImpactDir;
            }
            else
            {
                aoe.transform.position = beastPart.tile.GetCenter();
                aoe.transform.up = Vector3.up;
            }

            // Reset since the prefab may carry another scale.
            aoe.transform.localScale = Vector3.one;
            // Hooked before FlashAndDie so overlaps during the flash are caught.
            aoe.onAddEntities += OnAoeOverlap;
            await aoe.FlashAndDie();
        }

        async Task OnAoeOverlap(List<Entity> entities)
        {
            // Process each entity
            foreach (var entity in entities)
            {
                // Each entity is damaged in turn; every hit is awaited before the next.
                await entity.Damage(damage, null);
            }
        }
    }
}
