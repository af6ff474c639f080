/*
 * Executes a timed companion cast: it marks the companion used, plays an effect, sound and camera
 * shake at the origin, and then waits. It then attaches a tile modifier to a random share of the
 * beast's living scales. The attachments are spread evenly over addModifierTime, and a final delay
 * follows.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Companions {
	public class UmbraBattleCompanion : BattleCompanion {
		[SerializeField, EventRef] string castSound;
		[SerializeField] float percentCoverage = 0.5f / 1.5f;
		[SerializeField] float preDelay = 0.2f;
		[SerializeField] float castDelay = 3.0f;
		[SerializeField] float addModifierTime = 3.0f;
		[SerializeField] float postDelay = 2.0f;

		[SerializeField] TileModifier tileModifierPrefab;
		[SerializeField] GameObject castEffectPrefab;
		[SerializeField] ShakeDefinition castShake;

		public override async Task Execute() {
			isUsed = true;
			await Await.Seconds(preDelay);
			Instantiate(castEffectPrefab).transform.position = Vector3.zero;
			SoundController.I.PlayOneShot(castSound);
			WorldCamera.I.shaker.Shake(castShake);
			await Await.Seconds(castDelay);
			var scales = FightManager.I.beast.allScales.Where(s => s.entity.isAlive).ToList();
			scales.Shuffle();
			// This keeps floor(count × percentCoverage) shuffled scales; 10 living scales at one
			// third keeps 3.
			scales.RemoveRange(0, scales.Count - (int)Mathf.Floor(scales.Count * percentCoverage));
			// With 3 scales and 3 seconds, one modifier is added per second.
			var addDelay = addModifierTime / scales.Count;
			foreach (var scale in scales) {
				var modifier = Instantiate(tileModifierPrefab, scale.entity.transform, false);
				scale.AddTileModifier(modifier);
				await Await.Seconds(addDelay);
			}
			await Await.Seconds(postDelay);
		}
	}
}
