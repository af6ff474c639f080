/*
 * Arena shape ratios that Arena uses for height and centre, plus grind thresholds.
 */
namespace BeastBreaker {
	public static class Constants {
		public const float ARENA_ASPECT_RATIO = 1.25f;
		public const float ARENA_CENTER_RATIO = 0.5f;
		public const float MAX_GRIND_ANGLE = 30.0f;
		public const float GRIND_TIME_THRESHOLD = 0.083333333f;
	}
}
