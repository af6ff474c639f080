/*
 * Teaches the player to end the turn by hand. It turns on manual end turn, waits until an ability
 * has finished and the avatar has no actions left, then shows the prompt and slides the end turn
 * button in from the left. In the meantime, ability ready and unready events show and hide the
 * use-ability prompt. The player's turn ending advances the phase, and OnEnd unsubscribes, hides
 * both prompts and clears the manual end turn flag.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [System.Serializable]
    internal sealed class Tutorial1Phase5 : TutorialPhase
    {
        public float endTurnButtonSlideIn = 0.5f;
        public Ease endTurnButtonSlideInEase = Ease.OutQuad;
        public TutorialPrompt prompt;
        public TutorialPrompt useAbilityPrompt;
        /// <summary>
        /// Set by OnAbilityEnd and never cleared in this class, so a single finished ability
        /// satisfies the first half of the wait in OnBegin.
        /// </summary>
        bool finishedAbility;
        
        public override async void OnBegin()
        {
            FightManager.I.avatar.weapon.requireManualEndTurn = true;
            FightManager.I.onPlayerTurnEnd += OnPlayerTurnEnd;
            FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
            FightManager.I.avatar.onAbilityReady += OnAbilityReady;
            FightManager.I.avatar.onAbilityUnready += OnAbilityUnready;

            // Both conditions must hold, so finishing an ability while actions remain keeps the
            // wait going.
            await Await.Until(
                () => finishedAbility && FightManager.I.avatar.actions == 0);

            AsyncUtils.FireAndForget(() => prompt.Show());
            
            FightManager.I.avatar.weapon.endTurnButton.gameObject.SetActive(true);
            var rt = (RectTransform)FightManager.I.avatar.weapon.endTurnButton.transform;
            var pos = rt.anchoredPosition;
            // Moves the button 400 units left, then tweens it back to its stored x. For a button
            // at x 120, it starts at -280 and slides to 120 over endTurnButtonSlideIn seconds.
            rt.anchoredPosition = new Vector2(pos.x - 400, pos.y);
            await new WaitForTween(rt.DOAnchorPosX(pos.x, endTurnButtonSlideIn).SetEase(endTurnButtonSlideInEase));
        }

        public override void OnEnd()
        {
            FightManager.I.onPlayerTurnEnd -= OnPlayerTurnEnd;
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
            FightManager.I.avatar.onAbilityReady -= OnAbilityReady;
            FightManager.I.avatar.onAbilityUnready -= OnAbilityUnready;
            AsyncUtils.FireAndForget(() => useAbilityPrompt.Hide());
            
            FightManager.I.avatar.weapon.requireManualEndTurn = false;
            AsyncUtils.FireAndForget(() => prompt.Hide());
        }

        async Task OnAbilityReady(PlayerAbility ability)
        {
            AsyncUtils.FireAndForget(() => useAbilityPrompt.Show());
        }
        async Task OnAbilityUnready(PlayerAbility ability)
        {
            AsyncUtils.FireAndForget(() => useAbilityPrompt.Hide());
        }
        
        async Task OnAbilityEnd(PlayerAbility ability)
        {
            finishedAbility = true;
        }

        async Task OnPlayerTurnEnd()
        {
            NextPhase();
        }
    }
}
