using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using DG.Tweening;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Tutorial
{
    public class BattleTutorial3Controller : TutorialController
    {
        [SerializeField]
        private Canvas canvas;
        [SerializeField]
        private CanvasGroup fadeToBlack;
        [SerializeField]
        private Tutorial3Phase1 phase1;
        [SerializeField]
        private Tutorial3Phase2 phase2;
        [SerializeField]
        private Tutorial3Phase3 phase3;
        [SerializeField]
        private Tutorial3Phase4 phase4;

        public override bool shouldShowScoringScreen => false;

        protected override void Init()
        {
            SetupPhases(phase1, phase2, phase3, phase4);
            canvas.worldCamera = Camera.main;
            // The first phase starts on fight start rather than in Init, so phase 1 code runs only
            // once the fight exists.
            FightManager.I.onFightStart += NextPhase;

            // Listen for rampage bar hitting zero so we can soften the blow
            FightManager.I.flee.onPushedZero += OnRampagePushedZero;
        }

        private void OnDestroy()
        {
            // FightManager may already be gone during teardown; without this guard the
            // unsubscribes below would dereference null.
            if (FightManager.I == null)
                return;

            FightManager.I.onFightStart -= NextPhase;
            FightManager.I.flee.onPushedZero -= OnRampagePushedZero;
        }

        /// <summary>
        /// Fires when the rampage bar is pushed to zero.
        /// Fades to black, resets it to aggro, waits a beat, then fades back in (no defeat state).
        /// </summary>
        private async Task OnRampagePushedZero(ResourceChangeRecord record)
        {
            // Fade screen to black to hide the snap back
            await new WaitForTween(
                fadeToBlack.DOFade(1f, 1f)
            );

            // Reset rampage to its starting value instead of letting it die
            await FightManager.I.flee.SetAmount(FightManager.I.beast.stats.aggro);

            // Brief pause so the black screen lingers before the fade-in
            await Await.Seconds(0.5f);

            // Fade back in — no defeat state, just continue the tutorial
            await new WaitForTween(
                fadeToBlack.DOFade(0f, 1f)
            );
        }
    }
}
