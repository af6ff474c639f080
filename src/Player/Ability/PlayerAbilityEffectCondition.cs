/*
 * The base for conditions that gate ability effects: subclasses supply EvaluateCondition, the
 * opposite flag can turn the result around, and Compare offers shared integer comparisons.
 */
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    public abstract class PlayerAbilityEffectCondition : MonoBehaviour
    {
        public enum CompareOp
        {
            Less,
            LessOrEqual,
            Greater,
            GreaterOrEqual,
            Equal,
            EvenlyDivisibleBy
        }

        public bool opposite;

        public virtual bool CheckCondition(CheckConditionData conditionData)
        {
            // opposite flips the result, so true together with opposite gives false.
            return EvaluateCondition(conditionData) != opposite;
        }

        protected abstract bool EvaluateCondition(CheckConditionData conditionData);

        /// <summary>
        /// Compares valueA against valueB, so 9 with EvenlyDivisibleBy 3 is true and 9 with Less 3
        /// is false.
        /// </summary>
        protected bool Compare(CompareOp op, int valueA, int valueB)
        {
            switch (op)
            {
                case CompareOp.Equal:
                    return valueA == valueB;
                case CompareOp.Less:
                    return valueA < valueB;
                case CompareOp.LessOrEqual:
                    return valueA <= valueB;
                case CompareOp.Greater:
                    return valueA > valueB;
                case CompareOp.GreaterOrEqual:
                    return valueA >= valueB;
                case CompareOp.EvenlyDivisibleBy:
                    return valueA % valueB == 0;
            }

            // An operator that matches no case counts as passing.
            return true;
        }
    }
}
