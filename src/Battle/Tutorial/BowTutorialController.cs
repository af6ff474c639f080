/*
 * Runs a scripted bow tutorial on top of the normal fight by hooking FightManager and avatar
 * events. The first player turn plays the intro and prompts for the roll ability. The end of that
 * ability unlocks a second prompt, and the next ability that ends with ammo left reveals the
 * hidden end-turn button. A later turn that starts with enough charge arms a one-time dialogue for
 * when charge hits zero. currentPrompt tracks the prompt on screen so the tooltip and ability
 * handlers can hide or re-show it.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
	public class BowTutorialController : TutorialController
	{
		[SerializeField] string rollAbilityId = "RechargeRoll";
		[SerializeField] AssetReferenceDialogueData introDialogue;
		[SerializeField] AssetReferenceDialogueData afterRollDialogue;
		[SerializeField] AssetReferenceDialogueData afterUseAbilityDialogue;
		[SerializeField] AssetReferenceDialogueData startWithChargeDialogue;
		[SerializeField] AssetReferenceDialogueData remainingAmmoDialogue;
		[SerializeField] TutorialPrompt useRechargeRollPrompt;
		[SerializeField] TutorialPrompt afterRechargeRollPrompt;
		[SerializeField] TutorialPrompt endTurnEarlyPrompt;
		
		/// <summary>
		/// One-shot flags that order the tutorial steps; each is set once, and only
		/// canShowRemainingAmmoDialogue is cleared again.
		/// </summary>
		bool didPlayIntro;
		bool didPlayRollDialogue;
		bool canShowRemainingAmmoDialogue;
		/// <summary>
		/// The prompt currently on screen, or null when no prompt should come back after an ability
		/// tooltip closes.
		/// </summary>
		TutorialPrompt currentPrompt;

		public override bool shouldShowScoringScreen => true;

		/// <summary>
		/// Charge and tooltip handlers are added in OnFightStart instead; OnDestroy removes both
		/// sets.
		/// </summary>
		protected override async void Init()
		{
			FightManager.I.onFightStart += OnFightStart;
			FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
			FightManager.I.onPlayerTurnEnd += OnPlayerTurnEnd;
			FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
			FightManager.I.avatar.onAbilityReady += OnAbilityStart;
		}

		void OnDestroy()
		{
			if(FightManager.I == null) return;
			
			foreach(var view in FightManager.I.avatar.weapon.abilityViews)
			{
				view.onShowTooltip -= OnAbilityShowTooltip;
				view.onHideTooltip -= OnAbilityHideTooltip;
			}
			
			FightManager.I.avatar.charge.onBecomeZero -= OnChargeBecomeZero;
			FightManager.I.onFightStart -= OnFightStart;
			FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
			FightManager.I.onPlayerTurnEnd -= OnPlayerTurnEnd;
			FightManager.I.avatar.onAbilityReady -= OnAbilityStart;
			FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
		}

		async Task OnFightStart()
		{
			var beast = FightManager.I.beast;
			var avatar = FightManager.I.avatar;

			avatar.weapon.endTurnButton.gameObject.SetActive(false);
			avatar.charge.onBecomeZero += OnChargeBecomeZero;

			foreach(var view in avatar.weapon.abilityViews)
			{
				view.onShowTooltip += OnAbilityShowTooltip;
				view.onHideTooltip += OnAbilityHideTooltip;
			}

			// The beast is frozen and moved two arena widths to the right while the avatar is set
			// up, then returned to the origin and unfrozen.
			beast.animator.speed = 0;
			beast.transform.position = Vector3.right * beast.arenaSize * 2;
			FightManager.I.SetupAvatar(IntroMode.UnawareIntro);
			beast.transform.position = Vector3.zero;
			beast.animator.speed = 1;
			
			beast.regrowSpeedMod = 0.2f;
			
			// Stays true only until the first turn ends, because OnPlayerTurnEnd clears it.
			FightManager.I.avatar.weapon.requireManualEndTurn = true;
			FightManager.I.RunFightLoop(IntroMode.UnawareIntro, false);
		}

		async Task OnChargeBecomeZero(ResourceChangeRecord record)
		{
			if(canShowRemainingAmmoDialogue)
			{
				// Unsubscribes before awaiting, so a second zero during the delay or dialogue
				// cannot show the dialogue twice.
				FightManager.I.avatar.charge.onBecomeZero -= OnChargeBecomeZero;
				canShowRemainingAmmoDialogue = false;

				await Await.Seconds(0.5f);
				await ShowConvo(remainingAmmoDialogue);
			}
		}

		/// <summary>
		/// Hides the current prompt while an ability tooltip is open; OnAbilityHideTooltip shows it
		/// again.
		/// </summary>
		void OnAbilityShowTooltip()
		{
			if(currentPrompt != null)
			{
				AsyncUtils.FireAndForget(() => currentPrompt.Hide());
			}
		}

		void OnAbilityHideTooltip()
		{
			if(currentPrompt != null)
			{
				AsyncUtils.FireAndForget(() => currentPrompt.Show());
			}
		}

		async Task OnAbilityStart(PlayerAbility ability)
		{
			if(currentPrompt != null)
			{
				AsyncUtils.FireAndForget(() => currentPrompt.Hide());
			}

			// Clearing the prompt keeps the tooltip handlers from re-showing a prompt the player
			// has already acted on.
			currentPrompt = null;
		}

		async Task OnPlayerTurnStart()
		{
			if(!didPlayIntro)
			{
				didPlayIntro = true;
				await ShowConvo(introDialogue);
				
				AsyncUtils.FireAndForget(() => useRechargeRollPrompt.Show());
				currentPrompt = useRechargeRollPrompt;
			}
			else if(FightManager.I.avatar.charge + FightManager.I.avatar.chargePerTurn >= 15)
			{
				// Reached on a later turn when charge plus the per-turn gain is at least 15, for
				// example 10 charge and 5 per turn; the handler unsubscribes itself, so this fires
				// only once.
				FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
				await ShowConvo(startWithChargeDialogue);
				canShowRemainingAmmoDialogue = true;
			}
		}

		async Task OnPlayerTurnEnd()
		{
			AsyncUtils.FireAndForget(() => endTurnEarlyPrompt.Hide());
			endTurnEarlyPrompt.ClearHideDuringTooltip();
			FightManager.I.avatar.weapon.requireManualEndTurn = false;
		}

		async Task OnAbilityEnd(PlayerAbility ability)
		{
			// Before the roll dialogue, only the roll ability advances the tutorial. After it, the
			// first ability that ends with ammo left unsubscribes and moves to the end-turn step,
			// and an end with zero ammo waits for a later one.
			if(didPlayRollDialogue)
			{
				if(FightManager.I.avatar.ammo.amount > 0)
				{
					FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
					await ShowConvo(afterUseAbilityDialogue);
					AsyncUtils.FireAndForget(() => endTurnEarlyPrompt.Show());
					// Ties the end-turn prompt to the bow's ammo display tooltip; OnPlayerTurnEnd
					// clears this link.
					endTurnEarlyPrompt.SetHideDuringTooltip((FightManager.I.avatar.weapon as BowViewController).ammoDisplay.GetComponent<ShowTooltipWhenSelected>());
					currentPrompt = null;
					FightManager.I.avatar.weapon.endTurnButton.gameObject.SetActive(true);
				}
			}
			else if(ability.abilityData.name == rollAbilityId)
			{
				didPlayRollDialogue = true;
				await ShowConvo(afterRollDialogue);
				AsyncUtils.FireAndForget(() => afterRechargeRollPrompt.Show());
				currentPrompt = afterRechargeRollPrompt;
			}
		}
	}
}
