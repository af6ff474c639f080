/*
 * Adds a new instance of the scorched modifier to each overlapped entity that is alive, is not a
 * beast core, has a BeastBreakable and does not already carry that modifier. All other entities
 * are skipped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using UnityEngine;

namespace BeastBreaker.Battle.Essences {
	public class FireEssence : Essence {
		[SerializeField] private ScorchedEssenceEffect modifierPrefab;
		
		protected override async Task OnAoeOverlap(List<Entity> entities) {
			foreach (var entity in entities) {
				var beastBreakable = entity.GetComponent<BeastBreakable>();
				
				if (beastBreakable == null || beastBreakable.HasTileModifier(modifierPrefab) ||
					!entity.isAlive || entity.isBeastCore) continue;
				
				var modifier = Instantiate(modifierPrefab);
				beastBreakable.AddTileModifier(modifier);
			}
		}
	}
}
