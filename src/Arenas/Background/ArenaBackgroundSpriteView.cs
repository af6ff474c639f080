/*
 * Shows one sprite chosen uniformly at random, since Random.Range's integer upper bound is
 * exclusive.
 */
using UnityEngine;

namespace BeastBreaker.Arenas.Background {
	public class ArenaBackgroundSpriteView : MonoBehaviour {
		[SerializeField] SpriteRenderer spriteRenderer;

		public void Initialize(ArenaBackgroundBrushDefinition definition) {
			spriteRenderer.sprite = definition.sprites[Random.Range(0, definition.sprites.Length)];
		}
	}
}
