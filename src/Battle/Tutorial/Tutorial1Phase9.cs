/*
 * Runs a tutorial step that starts at the next player turn. It locks the end-turn button, fades
 * strView in, and gives focus to the weapon's toggle group before showing a prompt. It then waits
 * until strView's tooltip has stayed open for at least one second, clears focus and advances;
 * OnEnd unlocks the button and hides the prompt.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using BeastBreaker.Player.Ability;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial1Phase9 : Shared.Tutorial.TutorialPhase
    {
        public  TutorialPrompt prompt                        = null!;

        /// <summary>
        /// Both times start at zero, so the check is false until a hide follows a show. A later
        /// show makes the difference negative again.
        /// </summary>
        private float          tooltipShowTime, tooltipHideTime;

        public override void OnBegin()
        {
            FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
        }

        public override void OnEnd()
        {
            FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;

            FightManager.I.avatar.weapon.endTurnButton.interactable = true;
            AsyncUtils.FireAndForget(prompt.Hide);
        }

        async Task OnPlayerTurnStart()
        {
            FightManager.I.avatar.weapon.endTurnButton.interactable = false;
            
            ResourceView strView = FightViewController.I.beastView.strView!;
            strView.gameObject.SetActive(true);
            // From() fades the new CanvasGroup's alpha from 0 up to its current value over 0.5
            // seconds, and the rest of the setup waits for it.
            await strView.gameObject.AddComponent<CanvasGroup>().DOFade(0, 0.5f).From();
            
            FightViewController.I.beastView.GetComponent<ToggleButtonGroup>().BuildSortedToggleList((RectTransform)FightViewController.I.beastView.transform);

            FightManager.I.avatar.weapon.canvasGroup.interactable = true;
            ToggleButtonGroup.RegisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup, 0);
            
            AsyncUtils.FireAndForget(prompt.Show);

            TooltipData.disableTooltips = false;
            ShowTooltipWhenSelected tooltip = strView.GetComponent<ShowTooltipWhenSelected>();
            tooltip.onShow += OnTooltipShow;
            tooltip.onHide += OnTooltipHide;
            
            await Await.Until(HasTooltipBeenShownLongEnough);

            tooltip.onShow -= OnTooltipShow;
            tooltip.onHide -= OnTooltipHide;

            ToggleButtonGroup.UnregisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);
            
            ToggleButtonGroup.LoseFocusAll();

            NextPhase();
        }

        void OnTooltipShow()
        {
            tooltipShowTime = Time.time;
            AsyncUtils.FireAndForget(prompt.Hide);
        }

        void OnTooltipHide()
        {
            tooltipHideTime = Time.time;
            // Example: shown at 3.0 s and hidden at 3.4 s gives 0.4, so the prompt returns. Shown
            // at 5.0 and hidden at 6.2 gives 1.2, which ends the wait in OnPlayerTurnStart.
            if (!HasTooltipBeenShownLongEnough()) {
                AsyncUtils.FireAndForget(prompt.Show);
            }
        }

        private bool HasTooltipBeenShownLongEnough()
        {
            return tooltipHideTime - tooltipShowTime >= 1;
        }
    }

}
