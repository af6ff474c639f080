using UnityEngine;

namespace BeastBreaker
{
	/// <summary>
	/// Requires an Avatar component on the same object.
	/// </summary>
	[RequireComponent(typeof(Avatar))]
	public class CardManager : MonoBehaviour
	{

	}
}
