using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using DG.Tweening;
using System;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial2Phase3 : TutorialPhase
    {
        public AssetReferenceDialogueData startDialogue;
        public AssetReferenceDialogueData coreDialogue;
        public AssetReferenceDialogueData finalDialogue;
        public AssetReferenceDialogueData vitalCoreDialogue;
        public float rampageAnimationDuration = 0.5f;
        public TutorialPrompt rampageCounterPrompt;
        public TutorialPrompt rampageStatPrompt;

        private bool didDestroyCore;
        private bool didShowStart;
        private bool didShowVitalCoreDialogue;

        public override void OnBegin()
        {
            // Register for player turn start event
            FightManager.I.onPlayerTurnStart += OnTurnStart;
        }

        public override void OnEnd()
        {
            // Removed here as well because OnTurnStart only subscribes after the tooltip wait, so
            // the phase can end before it ever ran; removing an absent handler does nothing.
            FightManager.I.onPlayerTurnStart -= OnTurnStart;
            // NOTE: onCoreDie listener was registered in OnTurnStart but may not have fired
            FightManager.I.beast.onCoreDie -= OnCoreDie;
        }

        /// <summary>
        /// Fires on player turn start.
        /// On the first turn: shows the intro dialogue, slides in the rampage counter and waits for the player to open its tooltip.
        /// Registers core-die, ability-end and vital-core handlers once done.
        /// </summary>
        private async Task OnTurnStart()
        {
            // Lock all weapon buttons during dialogue so player can't attack
            SetButtonsInteractable(false);

            // Show intro dialogue once per tutorial run
            if (didShowStart)
            {
                // On later turns the buttons locked a few lines up are unlocked again at once, so
                // only the first turn keeps them disabled through the dialogue.
                SetButtonsInteractable(true);
                return;
            }

            // Set before the first await, so a turn start that arrives while the intro is still
            // playing takes the early return instead of running the sequence twice.
            didShowStart = true;

            await ShowConvo(startDialogue);

            // Animate the rampage count view sliding in from the right

            // Activate the view and grab references for the slide/fade animation
            var view = FightViewController.I.ramCountView;
            view.gameObject.SetActive(value: true);
            // A new CanvasGroup is added each time this runs; didShowStart limits that to one run
            // per phase instance.
            var canvasGroup = view.gameObject.AddComponent<CanvasGroup>();
            var trans = (RectTransform)view.transform;
            var anchoredPosition = trans.anchoredPosition;

            // Nudge it right before animating so it slides into place
            trans.anchoredPosition = new Vector2(
                anchoredPosition.x + 400f,
                anchoredPosition.y
            );

            // Build sequence — fade in + slide to home position, then brief pause
            var sequence = DOTween.Sequence();
            // From() makes the fade run from 0 up to the group's current alpha, so the view starts
            // hidden and ends fully visible, in step with the slide.
            sequence.Insert(0f, canvasGroup.DOFade(0f, rampageAnimationDuration).From());
            sequence.Insert(0f, trans.DOAnchorPosX(
                anchoredPosition.x,
                rampageAnimationDuration
            ).SetEase(Ease.OutQuad));

            // Hold the final frame for a beat before continuing
            sequence.AppendInterval(rampageAnimationDuration / 2f);

            // With the default 0.5 duration this waits 0.75 s: 0.5 s of fade and slide, then a
            // 0.25 s hold.
            await new WaitForTween(sequence);

            // Build toggle group now that the view is visible and animated,
            // then show the counter tooltip prompt and wait for the player to interact with it
            FightViewController.I.beastView.GetComponent<ToggleButtonGroup>().BuildSortedToggleList();
            // The prompt is not awaited so tooltips are enabled and focus is registered while it
            // animates in; WaitForTooltip then gets both the tooltip and the prompt.
            AsyncUtils.FireAndForget(() => rampageCounterPrompt.Show());
            TooltipData.disableTooltips = false;
            ToggleButtonGroup.RegisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);

            // Block until player opens the rampage counter tooltip
            await WaitForTooltip(
                view.GetComponent<ShowTooltipWhenSelected>(),
                rampageCounterPrompt
            );

            // Tear down prompt and tooltip state
            ToggleButtonGroup.UnregisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);
            AsyncUtils.FireAndForget(() => rampageCounterPrompt.Hide());
            // Tooltips go back to disabled once this prompt is done; every opening in these phases
            // is paired with this reset.
            TooltipData.disableTooltips = true;

            // After this point we no longer need the turn-start handler —
            // subsequent turns are handled by the core-die and ability-end handlers
            FightManager.I.onPlayerTurnStart -= OnTurnStart;

            // Watch for core death so the core dialogue can follow
            FightManager.I.beast.onCoreDie += OnCoreDie;

            // Watch for ability usage to detect completion of the rampage count tutorial
            FightManager.I.avatar.onAbilityEnd += OnAbilityEnd;

            // Only the first vital is watched, so the beast must have at least one vital when the
            // first turn setup finishes.
            FightManager.I.beast.vitals[0].entity.onAttacked += OnVitalCoreAttacked;

            // Restore buttons now that all setup awaits are done,
            // right before the player is expected to take their first action
            SetButtonsInteractable(true);
        }

        /// <summary>
        /// When the vital core takes lethal damage, cancel the damage and show the tutorial dialogue about protecting vital organs.
        /// </summary>
        private async Task OnVitalCoreAttacked(AttackRecord record)
        {
            // NOTE: triggers only on lethal damage, set amount to zero to prevent dying
            if (record.targetEntity.health <= record.damage)
            {
                // The check compares health against damage, so damage equal to remaining health
                // counts as lethal and is zeroed too, leaving the core alive.
                await record.damage.SetAmount(0);
                
                if (didShowVitalCoreDialogue == false)
                {
                    // The flag is set before the await so a second lethal hit during the dialogue
                    // still gets its damage zeroed but does not queue the dialogue again.
                    didShowVitalCoreDialogue = true;

                    await ShowConvo(vitalCoreDialogue);
                }
            }
        }

        /// <summary>
        /// Fires when the beast's core is destroyed.
        /// Unregisters itself and flags the core as destroyed.
        /// </summary>
        private async Task OnCoreDie(BeastCore core)
        {
            // Unregister so we don't trigger again on any subsequent core death
            FightManager.I.beast.onCoreDie -= OnCoreDie;

            // Only the flag is set; the core dialogue waits for the next OnAbilityEnd so it never
            // interrupts the ability that destroyed the core.
            didDestroyCore = true;
        }

        /// <summary>
        /// Fires when a player ability ends.
        /// Once the core is destroyed: shows the core dialogue, reveals the rampage stat view,
        /// waits for the player to open its tooltip, then shows the final dialogue.
        /// </summary>
        private async Task OnAbilityEnd(PlayerAbility ability)
        {
            // Nothing to do until the core has been destroyed
            if (didDestroyCore == false)
                return;

            // No flag guards this block, so an ability ending while these awaits are pending can
            // start the same sequence again; handlers are only removed at the very end.
            await ShowConvo(coreDialogue);

            await Await.Seconds(0.3f);

            // Grab the rampage view reference for easier use
            var view = FightViewController.I.beastView.aggView;
            view.gameObject.SetActive(true);

            (view.GetComponent<ToggleButton>().group as ToggleButtonGroup).BuildSortedToggleList();

            // Fade the view in
            await new WaitForTween(
                view.gameObject.AddComponent<CanvasGroup>().DOFade(0f, 0.5f).From()
            );

            // Show the second tutorial prompt explaining the stat view, then wait for player to open it
            AsyncUtils.FireAndForget(() => rampageStatPrompt.Show());
            TooltipData.disableTooltips = false;
            ToggleButtonGroup.RegisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);

            // Block until player opens the rampage stat tooltip
            await WaitForTooltip(
                view.GetComponent<ShowTooltipWhenSelected>(),
                rampageStatPrompt
            );

            // Tear down — hide prompt and remove the pending focus request
            ToggleButtonGroup.UnregisterPendingFocus(FightManager.I.avatar.weapon.toggleButtonGroup);
            AsyncUtils.FireAndForget(() => rampageStatPrompt.Hide());
            TooltipData.disableTooltips = true;

            // Show the final dialogue wrapping up the tutorial
            await ShowConvo(finalDialogue);

            // Unsubscribed only after the final dialogue, so up to this point every ability end
            // after the core's destruction reaches this method.
            FightManager.I.avatar.onAbilityEnd -= OnAbilityEnd;

            // Vital core protection stays on until the tutorial sequence ends, then lethal hits on
            // the vital go through normally.
            FightManager.I.beast.vitals[0].entity.onAttacked -= OnVitalCoreAttacked;
        }

        // Utility methods

        private void SetButtonsInteractable(bool interactable)
        {
            // Toggle all ability buttons
            foreach (var playerAbilityView in FightManager.I.avatar.weapon.abilityViews)
            {
                // Both ability and end turn buttons must be toggled together, or the player could
                // skip the turn while attacks are locked.
                playerAbilityView.button.interactable = interactable;
            }

            // Toggle the end turn button too
            FightManager.I.avatar.weapon.endTurnButton.interactable = interactable;
        }
    }
}
