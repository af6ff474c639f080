/*
 * A tutorial phase that waits until a beast core has been destroyed and the player then finishes
 * an ability while the beast still lives, plays a granny dialogue and advances. The core-death
 * handler only sets didDestroyCore, which gates the ability-end handler.
 */
#region

using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using UnityEngine;
using Galnefen;

#endregion

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial3Phase2 : TutorialPhase
    {
       
        public AssetReferenceDialogueData grannyDialogue;


        private bool didDestroyCore;


        public override void OnBegin()
        {
            FightManager.I.beast.onCoreDie += OnCoreDie;
            FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
        }


        public override void OnEnd()
        {
            FightManager.I.beast.onCoreDie -= OnCoreDie;
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
        }


        private async Task OnCoreDie(BeastCore core)
        {
            // Unsubscribes on the first core death, so one destroyed core is enough and the flag
            // stays set.
            FightManager.I.beast.onCoreDie -= OnCoreDie;
            didDestroyCore = true;
        }


        private async Task OnAbilityEnd(PlayerAbility ability)
        {
            // Abilities that end before a core falls, or after the beast has died, are ignored and
            // the handler stays subscribed.
            if (!didDestroyCore || !FightManager.I.beast.isAlive)
                return;

            // Removed before awaiting the dialogue, so another ability ending during the
            // conversation cannot start it again.
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
            await ShowConvo(grannyDialogue);
            NextPhase();
        }
    }
}
