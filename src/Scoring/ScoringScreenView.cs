/*
 * Drives the end-of-battle score screen. Show picks the win or lose view from the battle's end
 * condition, then RevealScore fades in the canvas, resolves the pin on a win, plays each reveal
 * phase of the chosen view in order and finally fades in the continue control. Confirm or cancel
 * input, read in Update or sent by the advance button, skips whatever is animating: it cancels the
 * shared CancellationTokenSource and snaps the views of the step named by onPhase to their end.
 * Once the reveal is over, the same input or the continue button raises onContinue. ShowPinOnly
 * plays just the canvas fade and a pin resolve.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

namespace BeastBreaker.Scoring
{
    public class ScoringScreenView : MonoBehaviour
    {
        public Action onContinue;

        [SerializeField]
        private ScoringPinView pinView;

        [SerializeField]
        private ScoringWinView winView;

        [SerializeField]
        private ScoringLoseView loseView;

        [SerializeField]
        private CanvasGroupFader canvasFader;

        [SerializeField]
        private CanvasGroupFader continueFader;

        [SerializeField]
        private ToggleButton continueButton;

        [SerializeField]
        private ToggleButton advanceButton;

        /// <summary>
        /// Index of the reveal step being played, read by SkipAnimation: -1 for the canvas fade, 0
        /// to revealPhases.Count - 1 for a phase, and revealPhases.Count for the continue fade.
        /// </summary>
        private int onPhase = -1;

        public int gainedRenown
        {
            get
            {
                if (didWin == false)
                    return 0;
                
                return winView.gainedRenown;
            }
        }

        /// <summary>
        /// Reads through to whichever child view matches didWin, so didWin must be set before
        /// RevealScore or SkipAnimation use it; Show sets it first.
        /// </summary>
        List<List<IAnimatedView>> revealPhases
        {
            get
            {
                if (didWin == false)
                    return loseView.revealPhases;
                else
                    return winView.revealPhases;
            }
        }

        /// <summary>
        /// Non-null while RevealScore runs, which Update and Advance treat as a skippable
        /// animation; RevealScore sets it to null at the end so input falls through to Continue.
        /// </summary>
        CancellationTokenSource animationCanceller;

        bool didWin;

        void OnEnable()
        {
            // All three child views start hidden; Show and ShowPinOnly turn on only what the
            // result needs.
            pinView.gameObject.SetActive(false);
            winView.gameObject.SetActive(false);
            loseView.gameObject.SetActive(false);

            advanceButton.onConfirm += Advance;
            continueButton.onConfirm += Continue;
        }

        void OnDisable()
        {
            advanceButton.onConfirm -= Advance;
            continueButton.onConfirm -= Continue;
        }

        void Update()
        {
            //Continue the scorescreen reveal
            if(GalnefenInput.I.IsConfirmButtonDown() || GalnefenInput.I.IsCancelButtonDown())
            {
                // Pin resolution and the scripted reveal take priority; only once both are over
                // and the continue button is enabled does the same press leave the screen.
                if (pinView.isPlaying || animationCanceller != null)
                    Advance();
                else if (continueButton.interactable)
                    Continue();
            }
        }

        public async Task Show(SceneData sceneData)
        {
            gameObject.SetActive(true);
            // Kept disabled until the whole reveal finishes, so Update cannot call Continue
            // mid-reveal.
            continueButton.interactable = false;

            TrackingData trackingData = sceneData.GetData<TrackingData>();
            BattleEndData battleEndData = sceneData.GetData<BattleEndData>();

            // Only a dead beast counts as a win. Every other end condition shows the lose view.
            didWin = battleEndData.endCondition == EndCondition.BEAST_DIED;

            //Setup the view for the result
            if (didWin == true)
                winView.Show(sceneData);
            else
                loseView.Show(sceneData);

            await RevealScore();

            continueButton.interactable = true;
        }

        public async Task ShowPinOnly()
        {
            gameObject.SetActive(true);
            continueButton.interactable = false;

            await Await.Seconds(0.5f);
            await canvasFader.Show();
            await pinView.Resolve(false);
            await continueFader.Show();

            continueButton.interactable = true;
        }

        public async Task Hide()
        {
            continueFader.Hide(false);
            canvasFader.Hide(false);
        }

        /// <summary>Play the animation that reveals the battle score.</summary>
        async Task RevealScore()
        {
            await Await.Seconds(0.5f);

            //Reveal each phase one at a time
            try
            {
                onPhase = -1;
                animationCanceller = new CancellationTokenSource();
                // A skip cancels this token; the exception is caught so the reveal moves straight
                // on to the next step.
                await canvasFader.Show(animationCanceller.Token);
                animationCanceller.Dispose();
            }
            catch (OperationCanceledException){ }

            if (didWin == true)
                await pinView.Resolve(true);

            // Cancelling inside a phase abandons the rest of its foreach, which is why
            // SkipAnimation calls Skip on every view of that phase, not only the one being
            // awaited.
            for (int i = 0; i < revealPhases.Count; i++)
            {
                try
                {
                    onPhase = i;
                    animationCanceller = new CancellationTokenSource();
                    List<IAnimatedView> phaseViews = revealPhases[i];
                    foreach (IAnimatedView animatedView in phaseViews)
                    {
                        await animatedView.Show(animationCanceller.Token);
                    }
                    animationCanceller.Dispose();
                }
                catch (OperationCanceledException){ }
            }
            
            //Reveal continue button
            
            try
            {
                // After the loop onPhase is revealPhases.Count - 1, or -1 with no phases, so this
                // makes it equal to revealPhases.Count; with the win view's four phases it becomes
                // 4, which SkipAnimation sends to continueFader.
                onPhase++;
                animationCanceller = new CancellationTokenSource();
                await continueFader.Show(animationCanceller.Token);
                animationCanceller.Dispose();
            }
            catch (OperationCanceledException){ }
            
            animationCanceller = null;
        }

        /// <summary>Skip remainder of the current animation</summary>
        void SkipAnimation()
        {
            //Early out: no animation is playing
            if(animationCanceller == null)
                return;
            
            //Cancel the current animation if skipped early
            animationCanceller.Cancel();

            //Special case: canvas fade-in
            if(onPhase == -1)
            {
                canvasFader.Skip();
            }
            else if (onPhase < revealPhases.Count)
            {
                List<IAnimatedView> phaseViews = revealPhases[onPhase];

                foreach (IAnimatedView animatedView in phaseViews)
                {
                    animatedView.Skip();
                }
            }
            else //Special case: skipped to the end
            {
                continueFader.Skip();
            }
        }

        void Advance()
        {
            //Handle pin case first
            if(pinView.isPlaying)
            {
                // While the pin is playing the press goes to it and no reveal step is skipped.
                pinView.Advance();
                return;
            }
            
            if(animationCanceller != null)
            {
                //Skip to the end of the animation
                SkipAnimation();
            }
        }

        void Continue()
        {
            onContinue?.Invoke();
        }
    }
}
