/*
 * Asset holding a set of sprites and the view prefab that displays one of them.
 */
using UnityEngine;

namespace BeastBreaker.Arenas.Background {
	[CreateAssetMenu(fileName = "NewBrushDefinition", menuName = "Beast Breaker/Arena/Brush", order = 0)]
	public class ArenaBackgroundBrushDefinition : ScriptableObject {
		public Sprite[] sprites;
		public ArenaBackgroundSpriteView prefab;
	}
}
