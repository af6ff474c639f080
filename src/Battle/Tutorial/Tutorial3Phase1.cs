using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Records;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using System;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
	[Serializable]
	internal sealed class Tutorial3Phase1 : TutorialPhase
	{
		public AssetReferenceDialogueData grannyDialogue;
		public AssetReferenceDialogueData grannySecondTurnDialogue;
		public TutorialPrompt modifiersPrompt;

		private bool introSeen;

		public override async void OnBegin()
		{
			// Cache beast and avatar refs upfront to avoid repeated FightManager.I lookups
			Beast beast = FightManager.I.beast;
			// Fully qualified because the UnityEngine import makes the bare name Avatar ambiguous.
			BeastBreaker.Player.Avatar avatar = FightManager.I.avatar;

			// Hide essence and companion views, they're not used in this mode
			FightViewController.I.essenceView.gameObject.SetActive(value: false);
			FightViewController.I.companionsView.gameObject.SetActive(value: false);

			// Hide the consumables view
			avatar.weapon.consumablesView.gameObject.SetActive(value: false);

			avatar.weapon.enableHotkeys = false;

			// Freeze beast animation so it doesn't start moving before intro
			beast.animator.speed = 0f;

			// The beast is parked two arena widths to the right while the avatar is set up, then
			// returned to the origin before the fight loop starts.
			beast.transform.position = Vector3.right * beast.arenaSize * 2f; // right, roughly the arena width times 2
			FightManager.I.SetupAvatar(IntroMode.AmbushIntro);
			beast.transform.position = Vector3.zero;

			// Animation resumes only after the beast is back at the origin, so none of it plays at
			// the parked position.
			beast.animator.speed = 1f; // resume normal animation speed
			FightManager.I.RunFightLoop(IntroMode.AmbushIntro);

			// Listen for when the player's turn starts so we can gate the tooltip prompt
			FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
		}

		public override void OnEnd()
		{
			// Clean up listener to avoid firing on subsequent phases
			FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
		}

		/// <summary>
		/// Fires at the start of each player turn.
		/// First turn: shows Granny's guidance dialogue, then locks and waits for the player
		/// to open the Keepsakes tooltip. Second turn: shows the second dialogue and advances.
		/// </summary>
		private async Task OnPlayerTurnStart()
		{
			// If we've already seen the intro, this is the second turn — show the second dialogue and advance
			if (introSeen)
			{
				// Any turn after the first lands here, but NextPhase ends this phase and drops the
				// handler, so this runs only on the second turn.
				await ShowConvo(grannySecondTurnDialogue);
				NextPhase();

				return;
			}

			// Show Granny's first-turn dialogue before anything else
			await ShowConvo(grannyDialogue);

			// Grab the tooltip component on the modifiers view so we can wait on it
			var showTooltip = FightViewController.I.beastTileModifiersView.GetComponentInChildren<ShowTooltipWhenSelected>();

			// NOTE: this allows to interact with now enabled weapon.toggleButtonGroup
			FightManager.I.avatar.weapon.canvasGroup.interactable = true;

			// NOTE: disable weapon's end turn button for this player turn
			FightManager.I.avatar.weapon.endTurnButton.interactable = false;

			// NOTE: enable keepsake button focus
			ToggleButtonGroup.RegisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);

			// Show the tooltip prompt and re-enable tooltips so the player can actually open them
			AsyncUtils.FireAndForget(() => modifiersPrompt.Show());
			// Tooltips are blocked elsewhere, so they must be enabled before the wait or the
			// player could never open the one being waited for.
			TooltipData.disableTooltips = false;

			// Block until the player opens the Keepsakes tooltip
			await WaitForTooltip(showTooltip, modifiersPrompt);

			// Tear down the prompt and tooltip block once interaction is detected
			AsyncUtils.FireAndForget(() => modifiersPrompt.Hide());
			TooltipData.disableTooltips = true;

			// Remove focus request so normal focus resumes after this moment
			ToggleButtonGroup.UnregisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);

			// Formally remove focus so the button isn't left in a lingering selected visual state
			ToggleButtonGroup.LoseFocusAll("Default");

			// NOTE: enable weapon's end turn button for next player turns
			FightManager.I.avatar.weapon.endTurnButton.interactable = true;

			// Set only after the whole first-turn flow, so a turn start arriving before then would
			// replay the first dialogue rather than advance.
			introSeen = true;
		}
	}
}
