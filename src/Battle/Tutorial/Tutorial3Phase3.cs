/*
 * A tutorial phase that shows the motes prompt and advances as soon as an ability becomes ready.
 * The prompt appears at once if the avatar already has actions, otherwise at the next player turn
 * start. OnEnd drops both subscriptions and hides the prompt.
 */
#region

using System;
using System.Threading.Tasks;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using UnityEngine;
using Galnefen;

#endregion

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial3Phase3 : TutorialPhase
    {
        public TutorialPrompt motesPrompt;


        public override void OnBegin()
        {
            // avatar.actions is compared with zero: with actions left the prompt shows now, with
            // none it waits for the turn to begin.
            if (FightManager.I.avatar.actions > 0)
                AsyncUtils.FireAndForget(() => ShowMotePrompt());
            else
                FightManager.I.onPlayerTurnStart += ShowMotePrompt;
        }


        public override void OnEnd()
        {
            FightManager.I.onPlayerTurnStart -= ShowMotePrompt;
            FightManager.I.avatar.onAbilityReady -= OnAbilityReady;

            AsyncUtils.FireAndForget(() => motesPrompt.Hide());
        }


        private async Task ShowMotePrompt()
        {
            AsyncUtils.FireAndForget(() => motesPrompt.Show());

            FightManager.I.avatar.onAbilityReady += OnAbilityReady;
        }


        private async Task OnAbilityReady(PlayerAbility ability)
        {
            // Unsubscribed first so one ready ability ends the phase once.
            FightManager.I.avatar.onAbilityReady -= OnAbilityReady;

            AsyncUtils.FireAndForget(() => motesPrompt.Hide());

            NextPhase();
        }
    }
}
