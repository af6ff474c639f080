/*
 * Declares a brain that adds no members to BeastBrain.
 */
namespace BeastBreaker.Beasts.Brains
{
	public class MiniBeastBrain : BeastBrain
	{
	}
}
