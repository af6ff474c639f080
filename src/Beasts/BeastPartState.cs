/*
 * Declares an empty class that has no members and holds no state.
 */
namespace BeastBreaker.Beasts
{
	public class BeastPartState
	{
	}
}
