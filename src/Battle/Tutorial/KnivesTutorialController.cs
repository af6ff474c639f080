/*
 * Runs the knives tutorial fight. At fight start it hooks each dagger ability's pickup event, sets
 * up the avatar with the beast parked off to one side, and starts the fight loop. The intro
 * dialogue plays on the first player turn. The throw dialogue plays after the first ability that
 * does not move the avatar, and the pickup dialogue plays on the first dagger pickup; each one
 * plays once, because its handler unhooks itself.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Shared.Tutorial;
using UnityEngine;

namespace BeastBreaker.Battle.Tutorial {

    public class KnivesTutorialController : TutorialController {
        [SerializeField] private AssetReferenceDialogueData introDialogue;
        [SerializeField] private AssetReferenceDialogueData throwDialogue;
        [SerializeField] private AssetReferenceDialogueData pickupDialogue;

        public override bool shouldShowScoringScreen => true;

        protected override async void Init() {
            FightManager.I.onFightStart += OnFightStart;
            FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
            FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;
        }
        
        private void OnDestroy() {
            // OnDestroy() can get called after FightManager is destroyed.
            if (FightManager.I == null)
                return;
            
            // Pickup handlers stay attached if no dagger was ever picked up, so they are removed
            // here.
            UnhookAbilityEvent();
            
            FightManager.I.onFightStart -= OnFightStart;
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;
        }

        private async Task OnFightStart() {
            // The cast requires every player ability to be a DaggerAbility.
            foreach (var playerAbility in FightManager.I.avatar.weapon.playerAbilities) {
                ((DaggerAbility)playerAbility).onDaggerPickup += OnDaggerPickup;
            }
            
            var beast = FightManager.I.beast;
            var avatar = FightManager.I.avatar;
            beast.animator.speed = 0;
            // Same placement as the hammer tutorial: the beast is frozen and moved two arena sizes
            // right during SetupAvatar, then returned to the origin and resumed.
            beast.transform.position = Vector3.right * beast.arenaSize * 2;
            FightManager.I.SetupAvatar(IntroMode.UnawareIntro);
            beast.transform.position = Vector3.zero;
            beast.animator.speed = 1;
            beast.regrowSpeedMod = 0.2f;
            FightManager.I.RunFightLoop(IntroMode.UnawareIntro, false);
        }

        private void UnhookAbilityEvent() {
            foreach (var playerAbility in FightManager.I.avatar.weapon.playerAbilities) {
                ((DaggerAbility)playerAbility).onDaggerPickup -= OnDaggerPickup;
            }
        }
        
        /// <summary>
        /// Unhooks from all abilities before awaiting, so only the first pickup plays the dialogue.
        /// </summary>
        private async Task OnDaggerPickup() {
            UnhookAbilityEvent();
            await ShowConvo(pickupDialogue);
        }

        private async Task OnPlayerTurnStart() {
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;

            await ShowConvo(introDialogue);
        }
        private async Task OnAbilityEnd(PlayerAbility ability) {
            // Abilities that move the avatar are skipped; the first other ability removes this
            // handler and plays the throw dialogue once.
            if (ability.movementType == AbilityMovementType.Player)
                return;
            
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;

            await ShowConvo(throwDialogue);
        }
    }
    
}
