/*
 * Abstract base for patterns that turn a generator's settings into scale outline polygons, with
 * optional pattern gizmos.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.ScalePattern
{
	public abstract class ScalePattern {
		public abstract List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator);
		public virtual void OnDrawGizmos(Transform transform) {}
	}
}
