/*
 * Displays the avatar's current essence as an icon with a tooltip and follows the avatar's
 * onEssenceChanged event. The view starts inactive and is shown only while an essence is set. Each
 * change hides the upgrade frame and reloads the icon.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Attributes;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.Essences {
	public class EssenceView : ShowTooltipWhenSelected {
		[SerializeField] [Cached(CacheMode.GetComponentInChildren)] private Image icon;
		[SerializeField] [Cached(CacheMode.GetComponentInChildren)] private GameObject upgradeFrame;

		private Essence essence;
		private Avatar targetAvatar;
		
		protected override void Awake() {
			base.Awake();
			
			gameObject.SetActive(false);
		}
		public void SetAvatar(Avatar avatar) {
			// Clean up from any previous avatars
			if (targetAvatar != null) {
				targetAvatar.onEssenceChanged -= OnEssenceChanged;
			}

			targetAvatar = avatar;

			if (targetAvatar != null) {
				targetAvatar.onEssenceChanged += OnEssenceChanged;
				// Applies the avatar's current essence at once, because the event reports only
				// later changes. A null avatar leaves the view as it was.
				OnEssenceChanged(targetAvatar.essence);
			}
		}
		private async void OnEssenceChanged(Essence essence) {
			this.essence = essence;
			gameObject.SetActive(essence != null);

			if (essence != null) {
				upgradeFrame.SetActive(false);
				// The icon stays hidden until the sprite loads, so the previous essence's icon is
				// not shown in the meantime.
				icon.enabled = false;
				BBAssetManager.I.Load<Sprite>(essence.data.icon, asset => {
					icon.sprite = asset;
					icon.enabled = true;
				}, BBAssetGroup.Battle, "icon for essence \"" + essence.data.name + "\"");
			}
		}
		protected override TooltipDetail GetTooltipDetails() {
			return new TooltipDetail {
				title		= essence.data.displayName,
				description = essence.data.description
			};
		}
	}
}
