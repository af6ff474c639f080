/*
 * Prompts the player to open the Scar condition tooltip, waits for it, then plays the closing
 * dialogue.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Data;
using BeastBreaker.Game;
using BeastBreaker.Player.Ability;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Consumables;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using BeastBreaker.UI.Tooltips;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
	[Serializable]
	sealed class ConditionsTutorialPhase3 : TutorialPhase
	{
		public AssetReferenceDialogueData finishIt;
		public TutorialPrompt prompt;

		public override async void OnBegin()
		{
			AsyncUtils.FireAndForget(() => prompt.Show());
			// Tooltips are turned on only while waiting for the Scar tooltip and are turned off
			// again before the final dialogue.
			TooltipData.disableTooltips = false;
			ShowTooltipWhenSelected tooltip = FightViewController.I.beastConditionViewParent.Find("Scar").GetComponent<ShowTooltipWhenSelected>();
			// The prompt hides while the tooltip is open and reappears when it closes; both
			// handlers are removed once the wait ends.
			tooltip.onShow += OnTooltipShow;
			tooltip.onHide += OnTooltipHide;
			await WaitForTooltip(tooltip);
			tooltip.onShow -= OnTooltipShow;
			tooltip.onHide -= OnTooltipHide;
			AsyncUtils.FireAndForget(() => prompt.Hide());
			TooltipData.disableTooltips = true;
			await ShowConvo(finishIt);
		}

		public override void OnEnd()
		{
		}

		async void OnTooltipShow()
		{
			await prompt.Hide();
		}

		async void OnTooltipHide()
		{
			await prompt.Show();
		}
	}
}
