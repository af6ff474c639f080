/*
 * Asset grouping an ordered array of brush definitions into one palette.
 */
using UnityEngine;

namespace BeastBreaker.Arenas.Background {
	[CreateAssetMenu(fileName = "NewBrushPalette", menuName = "Beast Breaker/Arena/Brush Palette", order = 0)]
	public class ArenaBackgroundBrushPalette : ScriptableObject {
		public ArenaBackgroundBrushDefinition[] brushes;
	}
}
