/*
 * Sets an animator trigger on the fight's avatar, then cancels the avatar's squash-and-stretch.
 * The trigger is either one fixed trigger or one of two chosen by which way the avatar faces.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class PlayAvatarAnimationEffect : UniversalPlayerAbilityEffect {
        private enum PlayerAvatarAnimationMode {
            Trigger,
            TriggerBasedOnFacing
        }

        /// <summary>
        /// Selects which of the serialized trigger strings the switch in Execute reads.
        /// </summary>
        [SerializeField] private PlayerAvatarAnimationMode mode = PlayerAvatarAnimationMode.TriggerBasedOnFacing;

        [SerializeField, ShowIfEnum(nameof(mode), nameof(PlayerAvatarAnimationMode.TriggerBasedOnFacing))]
        private string leftTrigger = nameof(AvatarAnimations.SwingSwordUp);

        [ShowIfEnum(nameof(mode), nameof(PlayerAvatarAnimationMode.TriggerBasedOnFacing)), SerializeField]
        private string rightTrigger = nameof(AvatarAnimations.SwingSwordDown);

        [SerializeField, ShowIfEnum(nameof(mode), nameof(PlayerAvatarAnimationMode.Trigger))]
        private string trigger;

        protected override async Task Execute() {
            switch (mode) {
                case PlayerAvatarAnimationMode.Trigger:
                    FightManager.I.avatar.view.animator.SetTrigger(trigger);
                    break;
                case PlayerAvatarAnimationMode.TriggerBasedOnFacing:
                    // Facing right sets rightTrigger and otherwise leftTrigger. By default these
                    // are the SwingSwordDown and SwingSwordUp names.
                    FightManager.I.avatar.view.animator.SetTrigger(FightManager.I.avatar.view.IsFacingRight() ? rightTrigger : leftTrigger);
                    break;
            }

            // This runs after either branch, so squash-and-stretch is cancelled whatever trigger
            // was set.
            FightManager.I.avatar.view.CancelSquashAndStretch();
        }
    }
}
