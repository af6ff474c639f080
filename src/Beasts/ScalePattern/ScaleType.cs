/*
 * Scale categories, with None as the zero default value.
 */
namespace BeastBreaker.Beasts.ScalePattern {
	public enum ScaleType {
		None,
		Scale,
		Core
	}
}
