/*
 * Holds the settings an ability uses to spawn an area-of-effect prefab: the prefab, the
 * AoeBehavior mode and a step interval that the inspector shows only for StepInterval. It also
 * tracks a running scale factor, which ResetScale sets back to a base value and ModScale
 * multiplies afterwards.
 */
using System;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker
{
    [Serializable]
    public class AoeData
    {
        public AreaOfEffect prefab;
        public AoeBehavior behavior;
        [ShowIfEnum("behavior", "StepInterval")]
        public VariableReference stepInterval;

        public float scale => currentScale;
        private float currentScale = 1f;

        public bool useScaleVariable = false;

        public AoeData(AreaOfEffect prefab, AoeBehavior behavior = AoeBehavior.FirstBounce, int stepInterval = 0)
        {
            this.prefab = prefab;
            this.behavior = behavior;
            this.stepInterval = new VariableReference(stepInterval);
        }

        public void ResetScale(AbilityVariableData ability, bool isUpgraded)
        {
            // With useScaleVariable off, the base scale is 1 and the ability's variables are not
            // read.
            if (!useScaleVariable)
            {
                currentScale = 1f;
                return;
            }

            AbilityVariable scaleVar = ability.GetVariable("Scale");
            // A frozen value takes precedence; otherwise the ability's Scale variable is
            // recalculated, and the result depends on whether the ability is upgraded.
            currentScale = scaleVar.frozenValue ?? ability.CalculateVariable(scaleVar, isUpgraded);
        }

        public void ModScale(float modAmount)
        {
            // The change is multiplicative, so calls with 2 and then 0.5 leave the scale where it
            // was. It returns to its base value only through ResetScale.
            currentScale *= modAmount;
        }
    }
}
