/*
 * At each player turn start, damages the avatar's entity by the effect's current value with no
 * attacker, ignoring block by default, then runs the base decay.
 */
using BeastBreaker.Records;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class ToxinStatus : StatusEffect
	{
		[SerializeField] private bool ignoreBlock = true;

		protected override void StartListeners()
		{
		}

		protected override void StopListeners()
		{
		}

		protected override async Task OnPlayerTurnStart()
		{	
			await avatar.entity.Damage((int)(value),null,null,ignoreBlock);

			await base.OnPlayerTurnStart();
		}
	}
}
