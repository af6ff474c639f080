/*
 * Guides the player from choosing an ability to using it: the select prompt shows on begin,
 * ability ready and unready events swap it with the use prompt, and the first ability end moves to
 * the next phase. OnEnd removes the handlers added in OnBegin and hides both prompts.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using UnityAsync;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [System.Serializable]
    internal sealed class Tutorial1Phase3 : TutorialPhase
    {
        public TutorialPrompt selectAbilityPrompt;
        public TutorialPrompt useAbilityPrompt;
        
        public override void OnBegin()
        {
            // These subscriptions must match the removals in OnEnd one for one, or the handlers
            // would keep reacting after this phase ends.
            FightManager.I.avatar.onAbilityReady  += OnAbilityReady;
            FightManager.I.avatar.onAbilityUnready += OnAbilityUnready;
            FightManager.I.avatar.onAbilityEnd    += OnAbilityEnd;
            
            AsyncUtils.FireAndForget(() => selectAbilityPrompt.Show());
        }

        public override void OnEnd()
        {
            FightManager.I.avatar.onAbilityReady -= OnAbilityReady;
            FightManager.I.avatar.onAbilityUnready -= OnAbilityUnready;
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
            
            AsyncUtils.FireAndForget(() => selectAbilityPrompt.Hide());
            AsyncUtils.FireAndForget(() => useAbilityPrompt.Hide());
        }

        /// <summary>
        /// The ability argument is not checked, so whichever ability ends first advances the phase.
        /// </summary>
        async Task OnAbilityEnd(PlayerAbility ability)
        {
            NextPhase();
        }
        
        async Task OnAbilityReady(PlayerAbility ability)
        {
            AsyncUtils.FireAndForget(() => selectAbilityPrompt.Hide());
            AsyncUtils.FireAndForget(() => useAbilityPrompt.Show());
        }
        
        async Task OnAbilityUnready(PlayerAbility ability)
        {
            AsyncUtils.FireAndForget(() => selectAbilityPrompt.Show());
            AsyncUtils.FireAndForget(() => useAbilityPrompt.Hide());
        }
    }
}
