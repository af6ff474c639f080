/*
 * Tile kinds; Scale is first, so it is the default.
 */
namespace BeastBreaker.Beasts.Tiles {
	public enum TileType {
		Scale,
		Core,
		Barrier,
		Breakable,
		Thorn,
	}
}
