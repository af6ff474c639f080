/*
 * Shows one beast condition type as a title, a buildup bar, and an alert. The object is hidden
 * while the buildup is zero. SetBeast must be called first: it subscribes to the beast's gain and
 * lose events and the buildup changes. ClearBeast removes those subscriptions and any duration
 * handlers. The title moves from normal to active on gain, to fading when the duration drops below
 * 2, and back to normal on loss.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using UnityEngine;
using UnityEngine.Serialization;
using Galnefen.Localization;

namespace BeastBreaker.Beasts
{
    public class BeastConditionView : MonoBehaviour
    {
        public enum State
        {
            Normal,
            Active,
            Fading
        }

        public BeastConditionType conditionType;
        
        [Header("Pointers")]
        public TextView titleField;
        public ResourceBarView barView;
        public TextAlertView alertView;
        
        [Header("Strings")]
        public string normalString;
        public string activeString;
        public string fadingString;
        
        public Beast beast { get; private set; }
        public Resource conditionBuildup { get; private set; }
        public State state { get; private set; }

        public void SetBeast(Beast beast) {
            this.beast = beast;
            // Each view tracks only the buildup resource for its own conditionType.
            this.conditionBuildup = beast.GetConditionBuildup(conditionType);

            beast.onGainCondition += OnBeastGainCondition;
            beast.onLoseCondition += OnBeastLoseCondition;
            conditionBuildup.onChangeAmount += OnChangeAmount;
            barView.SetResource(conditionBuildup);

            state = State.Normal;
            UpdateText();
            
            // Starts hidden. The first non-zero buildup change makes it visible.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Assumes SetBeast ran earlier, because it dereferences the stored beast and buildup.
        /// </summary>
        public void ClearBeast() {
            beast.onGainCondition -= OnBeastGainCondition;
            beast.onLoseCondition -= OnBeastLoseCondition;
            conditionBuildup.onChangeAmount -= OnChangeAmount;
            // A condition still active on the old beast keeps its duration handler otherwise.
            foreach (BeastCondition condition in beast.GetComponents<BeastCondition>()) {
                condition.duration.onChangeAmount -= OnDurationChange;
            }
            barView.ClearResource();

            beast = null;
            conditionBuildup = null;
        }

        private void OnChangeAmount(ResourceChangeRecord record) {
            // Hidden exactly at zero. Any other amount shows the view and refreshes its title.
            if (record.resultAmount == 0) {
                gameObject.SetActive(false);
            }
            else {
                gameObject.SetActive(true);
                UpdateText();
            }
        }

        private async Task OnBeastGainCondition(BeastCondition condition) {
            // Every view hears every condition on the beast, so conditions of other types are
            // ignored.
            if (condition.conditionType != conditionType) {
                return;
            }

            condition.duration.onChangeAmount += OnDurationChange;

            state = State.Active;
            UpdateText();

            // The title is already set to active before the alert is awaited.
            await alertView.ShowAlert();
        }

        private void OnBeastLoseCondition(BeastCondition condition) {
            if (condition.conditionType != conditionType) {
                return;
            }
            
            condition.duration.onChangeAmount -= OnDurationChange;
            
            state = State.Normal;
            UpdateText();
        }
        
        private void OnDurationChange(ResourceChangeRecord record) {
            // Example: a duration dropping to 1 or 0 switches to fading. A drop to 2 or higher
            // leaves the state unchanged.
            if (record.resultAmount < 2) {
                state = State.Fading;
                UpdateText();
            }
        }

        // For now just change the text
        private void UpdateText() {
            switch (state) {
                case State.Normal:
                    titleField.localizedString = normalString;
                    break;
                case State.Active:
                    titleField.localizedString = activeString;
                    break;
                case State.Fading:
                    titleField.localizedString = fadingString;
                    break;
            }
        }
    }
}
