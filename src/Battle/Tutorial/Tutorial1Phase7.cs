/*
 * Shows the prompt at the start of each player turn and hides it when an ability becomes ready.
 * The phase advances only after the beast's core has died and an ability then ends. Core death
 * also turns manual end turn back on.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [System.Serializable]
    internal sealed class Tutorial1Phase7 : TutorialPhase
    {
        public TutorialPrompt prompt;
        bool coreDestroyed;
        
        public override void OnBegin()
        {
            FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
            FightManager.I.avatar.onAbilityReady += OnAbilityReady;
            FightManager.I.beast.onCoreDie += OnCoreDie;
            FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
            // Cleared here so turns end on their own until OnCoreDie sets the flag again.
            FightManager.I.avatar.weapon.requireManualEndTurn = false;
        }

        public override void OnEnd()
        {
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
            FightManager.I.avatar.onAbilityReady -= OnAbilityReady;
            FightManager.I.beast.onCoreDie -= OnCoreDie;
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
        }

        async Task OnPlayerTurnStart()
        {
            AsyncUtils.FireAndForget(() => prompt.Show());
        }

        async Task OnAbilityReady(PlayerAbility ability)
        {
            AsyncUtils.FireAndForget(() => prompt.Hide());
        }
        
        async Task OnAbilityEnd(PlayerAbility ability)
        {
            // Abilities that end before the core dies are ignored; the first one to end after
            // OnCoreDie advances the phase.
            if (coreDestroyed)
                NextPhase();
        }
        
        async Task OnCoreDie(BeastCore core)
        {
            FightManager.I.avatar.weapon.requireManualEndTurn = true;
            coreDestroyed = true;
        }
    }
}
