/*
 * Computes a stat value from a base plus a list of modifiers, each holding either a flat amount or
 * a fractional percentage depending on which constructor built it. Adding or removing a modifier,
 * or calling TriggerUpdate, raises onModifiersChanged so listeners can recalculate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Player
{
    public class PlayerStatModifier
    {
        public int? fixedValue;
        public float? percentValue;
        
        public PlayerStatModifier(int initialValue)
        {
            fixedValue = initialValue;
        }
        
        public PlayerStatModifier(float initialValue)
        {
            percentValue = initialValue;
        }
    }

    public class PlayerStat
    {
        public event Action onModifiersChanged;
        public event Func<int, int> onCalculate;

        private readonly List<PlayerStatModifier> modifiers = new List<PlayerStatModifier>();

        public void AddModifier(PlayerStatModifier modifier)
        {
            modifiers.Add(modifier);
            onModifiersChanged?.Invoke();
        }
        
        public void RemoveModifier(PlayerStatModifier modifier)
        {
            // The change event fires even when the modifier was not in the list.
            modifiers.Remove(modifier);
            onModifiersChanged?.Invoke();
        }

        public int Calculate(int baseValue)
        {
            // Flat amounts are summed first, and the summed percentages then apply to that total.
            // Example: base 10, flat +2, percents 0.5 and 0.25 gives 12 + RoundToInt(9) = 21.
            var fixedValue = baseValue;
            var percentValue = 0f;
            for (var i = 0; i < modifiers.Count; i++)
            {
                fixedValue += modifiers[i].fixedValue ?? 0;
                percentValue += modifiers[i].percentValue ?? 0;
            }

            var result = fixedValue + Mathf.RoundToInt(fixedValue * percentValue);

            // With several onCalculate subscribers, each receives the same result and only the
            // last one's return value is used; with none, the result passes through unchanged.
            return onCalculate?.Invoke(result) ?? result;
        }

        public void TriggerUpdate()
        {
            onModifiersChanged?.Invoke();
        }
    }
}
