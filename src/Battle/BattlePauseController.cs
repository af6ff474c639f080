/*
 * Opens the pause menu from the UI/Menu input during a fight once the intro is complete. It
 * freezes time while the menu is open, and ends the fight as abandoned when the custom Abandon
 * option closes the menu.
 */
using BeastBreaker;
using BeastBreaker.Player;
using UnityEngine;
using Galnefen;

namespace Battle {
    public class BattlePauseController : MonoBehaviour
    {
        private void Update()
        {
            if (!FightManager.I.isIntroComplete)
            {
                return;
            }
            // A pause is accepted only when time isn't already frozen, input is enabled, the
            // avatar is resolving its turn and its weapon isn't resolving an ability.
            if (GalnefenInput.I.IsActionTriggered("UI/Menu") && Time.timeScale > 0f && !GalnefenInput.I.isDisabled && !(FightManager.I?.avatar?.weapon?.isResolvingAbility ?? false) &&
                (FightManager.I?.avatar?.isResolvingTurn ?? false))
            {
                OnPause();
            }
        }

        public string unsavedAlertContent = "Your progress in the current battle will be lost. Are you sure you want to quit?";
        private async void OnPause()
        {
            // No pause while a dialogue is playing.
            if (GlobalGameData.I.dialogueManager.currentlyPlayingId != null)
                return;

            // Freezes the game while the menu is open; it is set back to 1 once the menu closes,
            // regardless of what the scale was before.
            Time.timeScale = 0f;
            PauseMenuController pauseMenu = await BBToolbox.I.GetPauseMenu();

            pauseMenu.warnOnQuit = true;
            pauseMenu.unsavedAlertContent = unsavedAlertContent;

            // configure abandon button
            pauseMenu.GetComponent<BBPauseMenuController>().ToggleAbandonButton(
                FightManager.I?.allowAbandonExpedition ?? false
            );

            // Waits until the menu is closed; the returned request says how it was dismissed.
            UnpauseRequest unpauseRequest = await pauseMenu.ResolvePause(true);

            Time.timeScale = 1f;

            // Check if player used Abandon button
            bool hasUsedAbandon = unpauseRequest.type == UnpauseType.Custom && unpauseRequest.customType == "Abandon";

            if (hasUsedAbandon)
            {
                // The fight is ended first, then the weapon's EndTurn is started without being
                // awaited.
                FightManager.I.EndFight(EndCondition.ABANDONED);
                AsyncUtils.FireAndForget(() => { return FightManager.I.avatar.weapon.EndTurn(); });
            }
        }
    }
}
