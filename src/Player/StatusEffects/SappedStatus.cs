/*
 * While active, lowers the avatar's calculated damage by damageReduction. A result below 1 is
 * raised to 1 for positive damage, and damage of 1 or less passes through unchanged.
 */
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class SappedStatus : StatusEffect
	{
		[SerializeField] private int damageReduction = 1;

		protected override void StartListeners()
		{
			avatar.damage.onCalculate += OnCalculateDamage;
		}
		
		protected override void StopListeners()
		{
			if (avatar != null)
				avatar.damage.onCalculate -= OnCalculateDamage;
		}

		private int OnCalculateDamage(int damage)
		{
			// With a reduction of 1, damage 1 stays 1 and damage 3 becomes 2; with 2, damage 2 becomes 1.
			if (damage - damageReduction < 1)
			{
				return Mathf.Min(damage, 1);
			}

			return (damage - damageReduction);
		}
	}
}
