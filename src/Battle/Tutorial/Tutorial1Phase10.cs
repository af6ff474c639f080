/*
 * Runs a tutorial step that waits briefly and plays a dialogue, then shows a prompt that is hidden
 * again when the player's turn ends or the avatar reports an ability ready. Both fight events are
 * hooked only after the dialogue finishes, and they are unhooked when the phase ends.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial1Phase10 : Shared.Tutorial.TutorialPhase
    {
        public  TutorialPrompt       prompt = null!;
        
        public  AssetReferenceDialogueData dialogueData = null!;
        
        public float                      delayBeforeDialogue = 0.5f;

        public override async void OnBegin()
        {
            await Await.Seconds(delayBeforeDialogue);

            await ShowConvo(dialogueData);

            // The prompt is started without awaiting it, so the event hooks below are attached
            // right away instead of after its show finishes.
            AsyncUtils.FireAndForget(prompt.Show);

            FightManager.I.onPlayerTurnEnd += OnPlayerTurnEnd;
            FightManager.I.avatar.onAbilityReady += OnAbilityReady;

        }

        public override void OnEnd()
        {
            FightManager.I.onPlayerTurnEnd -= OnPlayerTurnEnd;
            FightManager.I.avatar.onAbilityReady -= OnAbilityReady;
        }

        async Task OnPlayerTurnEnd()
        {
            AsyncUtils.FireAndForget(prompt.Hide);
        }

        async Task OnAbilityReady(PlayerAbility ability)
        {
            AsyncUtils.FireAndForget(prompt.Hide);
        }
    }
}
