/*
 * Runs the middle phase of the conditions tutorial, where the player builds a scar on the beast.
 * Its handlers stop lethal hits on cores and refill consumables that run out. They also play
 * dialogues on the first scar buildup and when the scar condition is gained, which ends the phase.
 * OnBegin and OnEnd add and remove the same handlers.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Data;
using BeastBreaker.Game;
using BeastBreaker.Player.Ability;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
	[Serializable]
	sealed class ConditionsTutorialPhase2 : TutorialPhase
	{
		public AssetReferenceDialogueData introDialogue;
		public AssetReferenceDialogueData outOfDartsDialogue;
		public AssetReferenceDialogueData killCoreDialogue;
		public AssetReferenceDialogueData applyScarDialogue;
		public AssetReferenceDialogueData triggerDialogue;
		
		/// <summary>
		/// Set by the first scar buildup and consumed at the next ability end, so the scar dialogue
		/// plays after the ability finishes.
		/// </summary>
		bool didGainScar;
		bool didTriggerWoahThereConvo;

		public override async void OnBegin()
		{
			FightManager.I.beast.GetConditionBuildup(BeastConditionType.Scar).onFirstGain += OnGainScar;
			FightManager.I.beast.onGainCondition += OnGainCondition;
			FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;

			foreach(var core in FightManager.I.beast.allCores)
			{
				core.entity.onAttacked += OnCoreAttacked;
			}

			foreach(var consumable in FightManager.I.avatar.consumables)
			{
				consumable.uses.onChangeAmount += OnConsumableUsesChanged;
			}
			
			await ShowConvo(introDialogue);
		}

		public override void OnEnd()
		{
			FightManager.I.beast.GetConditionBuildup(BeastConditionType.Scar).onFirstGain -= OnGainScar;
			FightManager.I.beast.onGainCondition -= OnGainCondition;
			FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;

			foreach(var core in FightManager.I.beast.allCores)
			{
				core.entity.onAttacked -= OnCoreAttacked;
			}

			foreach(var consumable in FightManager.I.avatar.consumables)
			{
				consumable.uses.onChangeAmount -= OnConsumableUsesChanged;
			}
		}

		async Task OnAbilityEnd(PlayerAbility ability)
		{
			// Reset at every ability end, so the kill-core warning can play at most once per
			// ability.
			didTriggerWoahThereConvo = false;
			
			if(didGainScar)
			{
				didGainScar = false;
				await ShowConvo(applyScarDialogue);
			}
		}

		async Task OnGainCondition(BeastCondition condition)
		{
			if(condition is ScarCondition)
			{
				await ShowConvo(triggerDialogue);
				NextPhase();
			}
		}

		async Task OnGainScar(ResourceChangeRecord record)
		{
			didGainScar = true;
		}

		async Task OnCoreAttacked(AttackRecord record)
		{
			// A hit that would kill a core, for example 40 damage against 30 health, is reduced to
			// zero damage.
			if(record.damage >= record.targetEntity.health)
			{
				if(!didTriggerWoahThereConvo)
				{
					didTriggerWoahThereConvo = true;
					await ShowConvo(killCoreDialogue);
				}
				
				await record.damage.SetAmount(0);
			}
		}

		async Task OnConsumableUsesChanged(ResourceChangeRecord record)
		{
			if(record.didBecomeZero)
			{
				// When a consumable would run out, the record is rewritten to show no change, and
				// after the dialogue the uses are refilled to max.
				record.changeAmount = 0;
				record.resultAmount = record.startAmount;
				await ShowConvo(outOfDartsDialogue);
				await record.resource.FillToMax();
			}
		}
	}
}
