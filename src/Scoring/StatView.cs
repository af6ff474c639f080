/*
 * One animated score row: SetData shows the bare value, Show fades the row in, pauses for delay
 * and then reveals the score multiplied by the beast level, and Skip jumps straight to that end
 * state. The scoreRevealed flag makes the reveal, and its onScoreRevealed callback, happen once
 * per SetData, whichever path gets there first.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FMODUnity;
using TMPro;
using UnityAsync;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Scoring
{
    /// <summary>
    /// UI representing a scored battle statistic.
    /// </summary>
    public class StatView : MonoBehaviour, IAnimatedView
    {
        [SerializeField]
        private float delay = 0.5f;
        
        [SerializeField]
        private CanvasGroupFader fader;

        [Cached]
        [SerializeField]
        private TextView nameText;
        
        [Cached]
        [SerializeField]
        private TMP_Text amountText;
        
        [SerializeField, EventRef]
        private string showSound;

        /// <summary>
        /// Receives value × beastLevel, e.g. a value of 100 at level 3 passes 300.
        /// </summary>
        public System.Action<int> onScoreRevealed;

        private string label;
        private int value;
        private int beastLevel;
        private bool scoreRevealed;

        public void SetData(string label, int value, int beastLevel)
        {
            this.label = label;
            this.value = value;
            this.beastLevel = beastLevel;
            scoreRevealed = false;
            nameText.SetString(label);
            amountText.text = $"{value}";
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            SoundController.I.PlayOneShot(showSound);

            await fader.Show(cancellationToken);
            
            //Beat before reveal
            await Await.Seconds(delay);

            // Skip may already have revealed during the delay, and a cancelled show leaves the
            // reveal to Skip, so the score is never added twice.
            if(!scoreRevealed && !cancellationToken.IsCancellationRequested)
                RevealScore();
        }

        void RevealScore()
        {
            amountText.text = $"{value} <color=#00000080>x{beastLevel}</color>";
            onScoreRevealed?.Invoke(value * beastLevel);
            scoreRevealed = true;
            
            Debug.Log($"Revealing \"{label}\" scoring category: {value} x {beastLevel} = {value*beastLevel} renown");
        }

        public void Skip()
        {
            fader.Skip();

            if (!scoreRevealed)
                RevealScore();
        }
    }
}
