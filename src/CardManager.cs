/*
 * Component that requires an Avatar on its object and has no members.
 */
using UnityEngine;

namespace BeastBreaker
{
	[RequireComponent(typeof(Player.Avatar))]
	public class CardManager : MonoBehaviour
	{

	}
}
