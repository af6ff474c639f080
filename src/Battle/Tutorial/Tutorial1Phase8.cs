/*
 * Waits, plays a dialogue and advances the tutorial, then turns off manual turn ending on the
 * weapon and ends the current turn itself.
 */
#nullable enable

using System;
using BeastBreaker.AssetManagement;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial1Phase8 : Shared.Tutorial.TutorialPhase
    {
        public AssetReferenceDialogueData dialogueData = null!;
        public float                      delayBeforeDialogue = 0.5f;

        public override async void OnBegin()
        {
            await Await.Seconds(delayBeforeDialogue);
            await ShowConvo(dialogueData);

            NextPhase();
            
            // This flag is cleared before EndTurn is awaited, so that call runs with manual ending
            // already off.
            FightManager.I.avatar.weapon.requireManualEndTurn = false;

            await FightManager.I.avatar.weapon.EndTurn();
        }

        public override void OnEnd()
        {
            
        }
    }
}
