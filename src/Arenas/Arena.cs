/*
 * Holds the arena size and derives a rectangle centred on the origin whose height is the width
 * divided by the aspect ratio. SetArenaSize stores the size, moves four wall colliders to just
 * outside that rectangle, then raises onArenaSetup. Until it runs, size is zero, so every edge is
 * zero.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace BeastBreaker.Arenas {
	public class Arena : MonoBehaviour {
		public float size { get; private set; }
		public float width => size;
		/// <summary>
		/// For size 10 and aspect 1.25, height is 8, so left is -5, right 5, bottom -4 and top 4.
		/// </summary>
		public float height => size / Constants.ARENA_ASPECT_RATIO;

		public float left => -width / 2.0f;
		public float right => width / 2.0f;
		public float top => height / 2.0f;
		public float bottom => -height / 2.0f;
		public Rect bounds => Rect.MinMaxRect(left, bottom, right, top);

		public event Action onArenaSetup;
		
		[Header("Collision")] 
		public BoxCollider2D topWall;
		public BoxCollider2D bottomWall;
		public BoxCollider2D leftWall;
		public BoxCollider2D rightWall;

		public void SetArenaSize(float size) {
			this.size = size;

			// Each wall's centre sits half a depth beyond its edge, and its long side runs two
			// depths past the arena, so the walls overlap at the corners.
			var wallDepth = 10000.0f;
			topWall.transform.position = new Vector2(0, top + wallDepth / 2.0f);
			topWall.transform.localScale = new Vector2(width + 2 * wallDepth, wallDepth);

			bottomWall.transform.position = new Vector2(0, bottom - wallDepth / 2.0f);
			bottomWall.transform.localScale = new Vector2(width + 2 * wallDepth, wallDepth);

			leftWall.transform.position = new Vector2(left - wallDepth / 2.0f, 0);
			leftWall.transform.localScale = new Vector2(wallDepth, height + 2 * wallDepth);

			rightWall.transform.position = new Vector2(right + wallDepth / 2.0f, 0);
			rightWall.transform.localScale = new Vector2(wallDepth, height + 2 * wallDepth);

			// This is raised last so that subscribers read the new bounds.
			onArenaSetup?.Invoke();
		}

		public bool IsPointInArea(Vector3 point, ArenaArea area) {
			switch(area) {
				case ArenaArea.Anywhere:
					return true;
				case ArenaArea.InBounds:
					return left <= point.x && point.x <= right && bottom <= point.y && point.y <= top;
				case ArenaArea.OutOfBounds:
					// This is the exact complement of InBounds, so points on the edge count as in
					// bounds.
					return left > point.x || point.x > right || bottom > point.y || point.y > top;
				case ArenaArea.CenterOfArena:
					// This is a central rectangle scaled by the centre ratio; for size 10 it spans
					// x from -2.5 to 2.5 and y from -2 to 2.
					return (-width * Constants.ARENA_CENTER_RATIO / 2.0f <= point.x &&
							point.x <= width * Constants.ARENA_CENTER_RATIO / 2.0f &&
							-height * Constants.ARENA_CENTER_RATIO / 2.0f <= point.y &&
							point.y <= height * Constants.ARENA_CENTER_RATIO / 2.0f);
				case ArenaArea.EdgeOfArena:
					return (-width * Constants.ARENA_CENTER_RATIO / 2.0f > point.x ||
							point.x > width * Constants.ARENA_CENTER_RATIO / 2.0f ||
							-height * Constants.ARENA_CENTER_RATIO / 2.0f > point.y ||
							point.y > height * Constants.ARENA_CENTER_RATIO / 2.0f);
				case ArenaArea.NorthTriangle:
					// The triangles are split by the corner diagonals and are not clipped to the
					// bounds. The origin and points on a diagonal fall to North or South, whose
					// tests are inclusive where East and West are strict.
					return (point.y >= 0 &&
							Mathf.Abs(point.x) <= point.y * Constants.ARENA_ASPECT_RATIO);
				case ArenaArea.EastTriangle:
					return (point.x >= 0 &&
							Mathf.Abs(point.y) * Constants.ARENA_ASPECT_RATIO < point.x);
				case ArenaArea.SouthTriangle:
					return (point.y < 0 &&
							Mathf.Abs(point.x) <= -point.y * Constants.ARENA_ASPECT_RATIO);
				case ArenaArea.WestTriangle:
					return (point.x < 0 &&
							Mathf.Abs(point.y) * Constants.ARENA_ASPECT_RATIO < -point.x);
				case ArenaArea.NorthQuadrant:
					// Quadrants are half-planes: North and East overlap, and axis points fall to
					// North or East.
					return point.y >= 0;
				case ArenaArea.EastQuadrant:
					return point.x >= 0;
				case ArenaArea.SouthQuadrant:
					return point.y < 0;
				case ArenaArea.WestQuadrant:
					return point.x < 0;
			}
			return false;
		}

		public static Vector2 GetArenaDimensions(float size) {
			return new Vector2(size, size / Constants.ARENA_ASPECT_RATIO);
		}
	}
}
