/*
 * Raises the avatar's pickup radius by the effect's value and keeps the two in step. The modifier
 * starts at the integer value, and OnChangeValue copies each new amount into it and triggers a
 * radius update.
 */
using BeastBreaker.Resources;

namespace BeastBreaker.Player.StatusEffects
{
	public class IncreasePickupStatus : StatusEffect
	{
        private PlayerStatModifier modifier;

        protected override void StartListeners()
		{
			value.onChangeAmount += OnChangeValue;
			modifier = new PlayerStatModifier((int)value);
			avatar.pickupRadius.AddModifier(modifier);
		}

		protected override void StopListeners()
		{
			if (value == null || avatar == null) return;
			value.onChangeAmount -= OnChangeValue;
			avatar.pickupRadius.RemoveModifier(modifier);
		}

		private void OnChangeValue(ResourceChangeRecord record)
		{
            modifier.fixedValue = record.resultAmount;
			avatar.pickupRadius.TriggerUpdate();
		}
	}
}
