/*
 * Displays one battle companion's icon, with a frame when the companion is upgraded and an overlay
 * while it is used, and builds its tooltip from the companion's data.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Battle.Companions
{
	public class CompanionView : ShowTooltipWhenSelected
	{
		[SerializeField] private Image icon;
		[SerializeField] private GameObject upgradeFrame;
		[SerializeField] private GameObject usedOverlay;

		private BattleCompanion companion;
		private CompanionDataInstance dataInstance;
		
		/// <summary>
		/// Subscribing to used changes keeps the overlay in step with the companion. The icon stays
		/// hidden until the asynchronous load callback assigns the sprite.
		/// </summary>
		public async void Init(BattleCompanion companion)
		{
			this.companion = companion;
			companion.onUsedChanged += OnUsedChanged;
			
			dataInstance = new CompanionDataInstance();
			dataInstance.data = companion.companionData;
			dataInstance.isUpgraded = GlobalGameData.I.avatarData.upgradedCompanions.Contains(dataInstance.data);
			
			usedOverlay.SetActive(false);
			upgradeFrame.SetActive(dataInstance.isUpgraded);
			
			icon.enabled = false;
			BBAssetManager.I.Load<Sprite>(dataInstance.data.icon, asset =>  {icon.sprite = asset; icon.enabled = true; }, BBAssetGroup.Current, $"icon for companion \"{dataInstance.data.name}\"");
		}


		private void OnUsedChanged(bool isUsed)
		{
			usedOverlay.SetActive(isUsed);
		}


		protected override TooltipDetail GetTooltipDetails()
		{
			return dataInstance.GetTooltipDetail(true, false, true);
		}
	}
}
