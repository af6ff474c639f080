/*
 * Damages each hit entity whose isBeastScale flag is set, one after another, with the avatar's
 * entity as the source. It waits hitPause seconds after each hit before moving on.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;
using UnityAsync;

namespace BeastBreaker.Battle.Essences {
	public class ExplosiveEssence : Essence {
		[SerializeField] private int damage;
		[SerializeField] private float hitPause;
		
		protected override async Task OnAoeOverlap(List<Entity> hitEntities) {
			foreach (var entity in hitEntities) {
				if (!entity.isBeastScale) continue;
				
				await entity.Damage(damage, avatar.entity, null, false, DamageRecord.DamageFlavor.Normal);
				
				await Await.Seconds(hitPause);
			}
		}
	}
}
