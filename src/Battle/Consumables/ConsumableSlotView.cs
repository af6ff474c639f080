/*
 * Shows one consumable in a toggleable slot. SetConsumable binds the uses display, mirrors the
 * consumable's used-this-turn flag into an overlay and the button's usability, and loads the icon
 * asynchronously. Toggling a usable button hides the tooltip and raises onToggled with the bound
 * consumable; switching an unusable one on is reverted. The toggle handler is attached only while
 * the component is enabled.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using BeastBreaker.Shared;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.UI;
using Galnefen.Util.Extension;
using Async = System.Threading.Tasks.Task;

namespace BeastBreaker.Battle.Consumables {
	public class ConsumableSlotView : ShowTooltipWhenSelected {
		[SerializeField] private Image icon;
		[SerializeField] private ResourceView usesView;
		[SerializeField] private GameObject usedOverlay;

		public Consumable consumable { get; private set; }
		public event Action<Consumable, bool> onToggled;
		
		protected override void OnEnable() {
			base.OnEnable();
			
			// The slot is reset to off before the handler is attached, so a re-enabled slot starts
			// unselected without raising onToggled for that reset.
			button.isOn = false;
			button.onToggle += OnToggleButton;
		}
		protected override void OnDisable() {
			base.OnDisable();
			
			button.onToggle -= OnToggleButton;
		}
		/// <summary>
		/// The old consumable's onSetUsedState subscription is removed first, so passing null
		/// clears the slot.
		/// </summary>
		public void SetConsumable(Consumable consumable) {
			if (this.consumable != null) this.consumable.onSetUsedState -= OnUsedStateChange;
			this.consumable = consumable;
			if (consumable == null) return;
			
			usesView.SetResource(consumable.uses);
			consumable.onSetUsedState += OnUsedStateChange;
			
			// Applies the current flag straight away, since the event only reports later changes.
			OnUsedStateChange(consumable.usedThisTurn);
			
			// The icon stays hidden until the new sprite arrives, so the previous consumable's
			// icon is not shown meanwhile.
			icon.enabled = false;
			
			BBAssetManager.I.Load<Sprite>(
				consumable.data.icon,
				asset => {
					icon.sprite = asset;
					icon.enabled = true;
				},
				BBAssetGroup.Battle,
				"icon for consumable \"" + consumable.data.name + "\""
			);
		}
		private void OnToggleButton(bool isOn) {
			if (button.isUsable) {
				OnDeselected();
				onToggled?.Invoke(consumable, isOn);
			}
			else {
				if (isOn) button.isOn = false;
			}
		}
		private void OnUsedStateChange(bool isUsed) {
			usedOverlay.SetActive(isUsed);
			button.isUsable = !isUsed;
		}
		protected override TooltipDetail GetTooltipDetails() {
			return new TooltipDetail {
				title = consumable.data.displayName,
				description = AbilityTextUtil.BuildTooltipString(
					consumable.data,
					consumable.data.effectDescription,
					false
				)
			};
		}
	}
}
