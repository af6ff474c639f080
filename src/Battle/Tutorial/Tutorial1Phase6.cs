/*
 * When the beast is about to regrow parts and at least one scale has been popped, this phase fades
 * in the beast's def view, locks the end turn button and prompts the player to look at it. It
 * advances once a tooltip on that view has stayed open for at least one second, measured from its
 * show time to its hide time. OnEnd unlocks the end turn button and hides the prompt.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [System.Serializable]
    internal sealed class Tutorial1Phase6 : TutorialPhase
    {
        public TutorialPrompt prompt;
        /// <summary>
        /// Time.time stamps taken from the tooltip's show and hide events. Both start at zero, so
        /// their difference stays 0 until a show and a hide have been recorded.
        /// </summary>
        float tooltipShowTime;
        float tooltipHideTime;
        
        public override void OnBegin()
        {
            FightManager.I.beast.onPreRegrowParts += OnPreRegrowParts;
        }

        public override void OnEnd()
        {
            FightManager.I.beast.onPreRegrowParts -= OnPreRegrowParts;
            FightManager.I.avatar.weapon.endTurnButton.interactable = true;
            AsyncUtils.FireAndForget(() => prompt.Hide());
        }

        async Task OnPreRegrowParts()
        {
            // With no popped scales there is nothing to show yet, so the handler returns but stays
            // subscribed and checks again at the next regrow.
            if (FightManager.I.beast.poppedScales.Count == 0)
                return;

            FightManager.I.avatar.weapon.endTurnButton.interactable = false;
            
            var view = FightViewController.I.beastView.defView;
            view.gameObject.SetActive(true);
            
            // From() runs the fade from alpha 0 up to the new CanvasGroup's current alpha, so the
            // view fades in.
            await new WaitForTween(
                view.gameObject.AddComponent<CanvasGroup>()
                    .DOFade(0, 0.5f).From());
            
            // turn on input
            FightViewController.I.beastView.GetComponent<ToggleButtonGroup>().BuildSortedToggleList();
            FightManager.I.avatar.weapon.canvasGroup.interactable = true;
            ToggleButtonGroup.RegisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);
            AsyncUtils.FireAndForget(() => prompt.Show());
            
            // watch the tooltip
            TooltipData.disableTooltips = false;
            var tooltip = view.GetComponent<ShowTooltipWhenSelected>();
            tooltip.onShow += OnTooltipShow;
            tooltip.onHide += OnTooltipHide;
            
            // wait
            await Await.Until(HasTooltipBeenShownLongEnough);
        
            // stop watching the tooltip
            tooltip.onShow -= OnTooltipShow;
            tooltip.onHide -= OnTooltipHide;
            ToggleButtonGroup.UnregisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);
            ToggleButtonGroup.LoseFocusAll("Default");
            
            await Await.Seconds(0.2f);
            
            NextPhase();
        }
        
        bool HasTooltipBeenShownLongEnough()
        {
            // For example, a tooltip shown at 10.0 and hidden at 11.2 gives 1.2 and passes. One
            // hidden at 10.6 gives 0.6, which fails, and OnTooltipHide shows the prompt again.
            return tooltipHideTime - tooltipShowTime >= 1.0f;
        }
        
        void OnTooltipShow()
        {
            tooltipShowTime = Time.time;
            AsyncUtils.FireAndForget(() => prompt.Hide());
        }
        
        void OnTooltipHide()
        {
            tooltipHideTime = Time.time;
            if (!HasTooltipBeenShownLongEnough())
            {
                AsyncUtils.FireAndForget(() => prompt.Show());
            }
        }
    }
}
