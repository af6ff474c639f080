/*
 * Shared game enums. GameLayer values are explicit and out of declaration order, so they must be
 * read by name, not position.
 */
namespace BeastBreaker {
	
	public enum IntroMode {
		NoIntro,
		AmbushIntro,
		UnawareIntro
	}
	
	public enum EntityTeam {
		NONE,
		PLAYERS,
		BEAST_1,
		BEAST_2,
		BEAST_3,
	}
	
	public enum AoeBehavior {
		None,
		FirstBounce,
		EveryBounce,
		StepInterval,
		Constant,
		EndOfMove,
		StartOfMove
	}
	
	public enum AttackTarget {
		None,
		Default,
		BeastCore,
		BeastScale,
		BeastBreakable,
		Avatar
	}
	
	
	public enum GameLayer {
		Default = 0,
		DamageZone = 9,
		BeastBarrier = 10,
		BeastCore = 12,
		BeastScale = 13,
		BeastBreakable = 17,
		AvatarAttack = 11,
		Wall = 14,
		PackingGuide = 15
	}
}
