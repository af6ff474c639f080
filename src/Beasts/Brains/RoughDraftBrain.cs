/*
 * Declares a brain holding five trigger-area references and no behavior.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Conditions;


namespace BeastBreaker.Beasts.Brains
{
	public class RoughDraftBrain : BeastBrain
	{
		public TriggerArea leftArea;
		public TriggerArea rightArea;
		public TriggerArea topArea;
		public TriggerArea bottomArea;
		public TriggerArea centerArea;
	}
}
