/*
 * Requires implementers to expose a read-only string, damageDealerName.
 */
namespace BeastBreaker {
	public interface IDamageDealer {
		string damageDealerName { get; }
	}
}
