/*
 * Plays the configured FMOD event path as a one-shot sound whenever the effect runs.
 */
using System.Threading.Tasks;
using FMODUnity;

namespace BeastBreaker.Player.Ability.Effects {
    public class PlaySoundEffect : UniversalPlayerAbilityEffect {
        [EventRef]
        public string eventPath;

        protected override async Task Execute() {
            SoundController.I.PlayOneShot(eventPath);
        }
    }
}
