/*
 * Names the regions that Arena.IsPointInArea can test a point against.
 */
namespace BeastBreaker.Arenas {
	public enum ArenaArea {
		Anywhere,
		InBounds,
		OutOfBounds,
		CenterOfArena,
		EdgeOfArena,
		NorthTriangle,
		EastTriangle,
		SouthTriangle,
		WestTriangle,
		NorthQuadrant,
		EastQuadrant,
		SouthQuadrant,
		WestQuadrant
	}
}
