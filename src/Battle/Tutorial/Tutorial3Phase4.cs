/*
 * A tutorial phase that plays the shield-bash dialogue at the first player turn start after it
 * begins and the spot-flaw dialogue at the second. Later turns only advance the counter, and the
 * phase never advances itself.
 */
#region

using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Shared.Tutorial;
using UnityEngine;

#endregion

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial3Phase4 : TutorialPhase
    {
        public AssetReferenceDialogueData grannyDialogueShieldBash;
        public AssetReferenceDialogueData grannyDialogueSpotFlaw;


        /// <summary>
        /// Counts turn starts seen by this phase; OnEnd does not reset it.
        /// </summary>
        private int turnCount;


        public override void OnBegin()
        {
            FightManager.I.onPlayerTurnStart += OnTurnStart;
        }


        public override void OnEnd()
        {
            FightManager.I.onPlayerTurnStart -= OnTurnStart;
        }


        private async Task OnTurnStart()
        {
            // With turnCount 0 the shield-bash dialogue plays, with 1 the spot-flaw one, and from
            // 2 on nothing; the count rises after the dialogue finishes.
            switch (turnCount)
            {
                case 0:
                    await ShowConvo(grannyDialogueShieldBash);

                    break;

                case 1:
                    await ShowConvo(grannyDialogueSpotFlaw);

                    break;
            }

            turnCount++;
        }
    }
}
