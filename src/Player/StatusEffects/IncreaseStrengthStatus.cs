/*
 * Adds the effect's value to the avatar's damage as a fixed modifier and keeps it current. Each
 * change copies the resulting amount into the modifier, and any gain plays the trigger sound
 * again.
 */
using BeastBreaker.Resources;

namespace BeastBreaker.Player.StatusEffects
{
	public class IncreaseStrengthStatus : StatusEffect
	{
		private PlayerStatModifier modifier;
		protected override void StartListeners()
		{
			value.onChangeAmount += OnValueChanged;
			modifier = new PlayerStatModifier((int)value);
			avatar.damage.AddModifier(modifier);
			PlayActivateSound();
		}

		protected override void StopListeners()
		{
			if(value != null) value.onChangeAmount -= OnValueChanged;
			if (avatar != null) avatar.damage.RemoveModifier(modifier);
		}

		private void OnValueChanged(ResourceChangeRecord record)
		{
            if (record.changeAmount > 0)
			{
				PlayActivateSound();
			}
			modifier.fixedValue = record.resultAmount;
		}
	}
}
