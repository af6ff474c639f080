/*
 * Holds one outline as given, plus the inner and outer outlines the generator derives from it and
 * a type defaulting to Scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.ScalePattern {
	public class ScaleShape {
		public ScaleShape(List<Vector2> outline) {
			this.baseOutline = outline;
		}

		public List<Vector2> baseOutline {get; private set;}
		public List<Vector2> innerOutline = new();
		public List<Vector2> outerOutline = new();
		public ScaleType type = ScaleType.Scale;
	}
}
