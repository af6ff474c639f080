/*
 * Shows one status effect as an icon with its value and a tooltip. SetStatusEffect binds the value
 * view to the effect's Resource and hides the icon until the sprite load callback assigns the
 * sprite. Tooltip details come from the effect's TooltipData.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Player.StatusEffects
{
	public class StatusEffectView : ShowTooltipWhenSelected
	{
		public StatusEffect statusEffect { get; private set; }

		public Image icon;
		public ResourceView valueView;

		public void SetStatusEffect(StatusEffect statusEffect)
		{
			this.statusEffect = statusEffect;
			valueView.SetResource(statusEffect.value);
			
			icon.enabled = false;
			BBAssetManager.I.Load(statusEffect.icon,(Sprite asset)=>
			{
				icon.sprite = asset;
				icon.enabled = true;
			},BBAssetGroup.SpriteAtlas, $"icon for status effect \"{statusEffect.name}\"");
		}

		protected override TooltipDetail GetTooltipDetails()
		{
			return statusEffect.GetTooltipDetails();
		}
	}
}
