/*
 * Runs the hammer tutorial fight. At fight start it hooks each hammer ability's combo loss and the
 * ability views' tooltip events, then sets up the avatar and starts the fight loop. The intro
 * dialogue plays on the first player turn. After an ability ends, it plays the lose-inertia
 * dialogue once a combo has been lost, or the momentum dialogue the first time the Momentum
 * ability ends, and shows the matching prompt. That prompt hides while an ability tooltip is open
 * and reappears after it closes. When any ability becomes ready, the prompt is hidden and dropped.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using UnityEngine;

namespace BeastBreaker.Battle.Tutorial {
    public class HammerTutorialController : TutorialController {
        [SerializeField]
        private string momentumAbilityId = "Momentum";
        [SerializeField] private AssetReferenceDialogueData introDialogue;
        [SerializeField] private AssetReferenceDialogueData momentumDialogue;
        [SerializeField] private AssetReferenceDialogueData loseInertiaDialogue;

        [SerializeField] private TutorialPrompt gainInertiaPrompt;
        [SerializeField] private TutorialPrompt loseInertiaPrompt;

        public override bool shouldShowScoringScreen => true;
        private bool didLoseInertia = false;
        private bool didPlayMomentumDialogue = false;
        /// <summary>
        /// The prompt that the tooltip handlers toggle; null when none is shown.
        /// </summary>
        private TutorialPrompt currentPrompt;

        protected override async void Init() {
            FightManager.I.onFightStart += OnFightStart;
            FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
            FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
            FightManager.I.avatar.onAbilityReady += OnAbilityReady;
        }
        
        private void OnDestroy() {
            // OnDestroy() can get called after FightManager is destroyed.
            if (FightManager.I == null)
                return;
            
            FightManager.I.onFightStart -= OnFightStart;
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
            FightManager.I.avatar.onAbilityReady -= OnAbilityReady;
            
            // The combo handlers stay attached if inertia was never lost, so they are removed here
            // as well.
            UnhookAbilityEvent();
            foreach (var abilityView in FightManager.I.avatar.weapon.abilityViews) {
                abilityView.onShowTooltip -= OnAbilityShowTooltip;
                abilityView.onHideTooltip -= OnAbilityHideTooltip;
            }
        }

        /// <summary>
        /// Removes the handler from every hammer ability's combo; removing a handler that is not
        /// attached leaves the event unchanged.
        /// </summary>
        private void UnhookAbilityEvent() {
            foreach (var playerAbility in FightManager.I.avatar.weapon.playerAbilities) {
                if (playerAbility is HammerAbility hammerAbility) {
                    hammerAbility.combo.onLose -= OnAbilityResetInertia;
                }
            }
        }

        private async Task OnFightStart() {
            var beast = FightManager.I.beast;
            var avatar = FightManager.I.avatar;
            foreach (var playerAbility in avatar.weapon.playerAbilities) {
                if (playerAbility is HammerAbility hammerAbility) {
                    hammerAbility.combo.onLose += OnAbilityResetInertia;
                }
            }
            
            foreach (var abilityView in avatar.weapon.abilityViews) {
                abilityView.onShowTooltip += OnAbilityShowTooltip;
                abilityView.onHideTooltip += OnAbilityHideTooltip;
            }
            
            // The beast's animation is frozen and the beast is moved two arena sizes to the right
            // while SetupAvatar runs the unaware intro, then returned to the origin with animation
            // resumed.
            beast.animator.speed = 0;
            beast.transform.position = Vector3.right * beast.arenaSize * 2;
            FightManager.I.SetupAvatar(IntroMode.UnawareIntro);
            beast.transform.position = Vector3.zero;
            beast.animator.speed = 1;
            beast.regrowSpeedMod = 0.2f;
            // Started without being awaited, so this handler returns as soon as the loop begins.
            FightManager.I.RunFightLoop(IntroMode.UnawareIntro, false);
        }

        private async Task OnAbilityResetInertia(ResourceChangeRecord record) {
            // Lost Inertia.
            for (var i=0; i < FightManager.I.avatar.weapon.playerAbilities.Count; i++) {
                var ability = FightManager.I.avatar.weapon.playerAbilities[i];
                // Acts only when the lost resource is a hammer's combo; the first match unhooks
                // every combo handler, so only the first loss is flagged.
                if (ability is HammerAbility hammer && hammer.combo == record.resource) {
                    UnhookAbilityEvent();
                    didLoseInertia = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Hides the current prompt while an ability tooltip is open so the two do not overlap.
        /// </summary>
        private void OnAbilityShowTooltip() {
            if (currentPrompt != null) {
                Galnefen.AsyncUtils.FireAndForget(() => currentPrompt.Hide());
            }
        }
        
        private void OnAbilityHideTooltip() {
            if (currentPrompt != null) {
                Galnefen.AsyncUtils.FireAndForget(() => currentPrompt.Show());
            }
        }

        private async Task OnAbilityReady(PlayerAbility ability) {
            if (currentPrompt != null) {
                Galnefen.AsyncUtils.FireAndForget(() => currentPrompt.Hide());
            }
            
            // Clearing the prompt means later tooltip opens and closes no longer toggle it.
            currentPrompt = null;
        }

        private async Task OnPlayerTurnStart() {
            // Unsubscribes before awaiting, so the intro plays only on the first player turn.
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;

            await ShowConvo(introDialogue);
        }
        private async Task OnAbilityEnd(PlayerAbility ability) {
            // The inertia branch is checked first, and it removes this handler for good, so the
            // momentum dialogue can only play if Momentum ended before inertia was first lost.
            if (didLoseInertia) {
                FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
                didLoseInertia = false;
                await ShowConvo(loseInertiaDialogue);
                Galnefen.AsyncUtils.FireAndForget(() => loseInertiaPrompt.Show());
                // Stored so the tooltip and ability-ready handlers can hide it or show it again.
                currentPrompt = loseInertiaPrompt;
            } else if (ability.abilityData.name == momentumAbilityId && !didPlayMomentumDialogue) {
                didPlayMomentumDialogue = true;
                await ShowConvo(momentumDialogue);
                Galnefen.AsyncUtils.FireAndForget(() => gainInertiaPrompt.Show());
                currentPrompt = gainInertiaPrompt;
            }
        }
    }
    
}
