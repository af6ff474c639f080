/*
 * Base for conditions added as components to a beast. Awake hooks the duration countdown and the
 * subclass's StartEvents, and OnDestroy undoes both. Conditions that fade at end of turn tick on
 * the beast's end-turn event, and the others tick on its tick-down-conditions event.
 */
using BeastBreaker.Data;
using BeastBreaker.Resources;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Beasts.Conditions
{
    public abstract class BeastCondition : MonoBehaviour
    {
        public abstract BeastConditionType conditionType { get; }
        protected Beast beast;
        public Resource duration { get; protected set; }
        public virtual bool fadesAtEndOfTurn => false;
        public bool isFading => (int)duration == 1;

        private void Awake()
        {
            beast = GetComponent<Beast>();
            duration = new Resource(max: 2, set: -1);
            if (fadesAtEndOfTurn)
                beast.onEndTurn += TickDownDuration;
            else
                beast.onTickDownConditions += TickDownDuration;
            StartEvents();
        }
        private void OnDestroy()
        {
            if (fadesAtEndOfTurn)
                beast.onEndTurn -= TickDownDuration;
            else
                beast.onTickDownConditions -= TickDownDuration;
            StopEvents();
        }

        protected abstract void StartEvents();
        protected abstract void StopEvents();
        public abstract Task ApplyInstantEffect();

        protected virtual async Task TickDownDuration()
        {
            // From a duration of 2, one tick leaves 1, where isFading is true, and the next tick
            // reaches 0 and removes the condition.
            await duration.Lose(1);
            if ((int)duration <= 0)
                await RemoveCondition();
        }
        public async Task RemoveCondition()
        {
            await beast.ResetConditionBuildup(conditionType);
            // Buildup is reset before the component is destroyed; destruction then runs OnDestroy,
            // which unsubscribes the countdown.
            Destroy(this);
        }
    }
}
