/*
 * Briefly freezes the world, and each later freeze is shortened by a repeat factor.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine.Serialization;

namespace BeastBreaker.Player.Ability.Effects
{
    public class FreezeFrameEffect : UniversalPlayerAbilityEffect
    {
        public float duration = 0.1f;
        public float repeatedFreezeLengthModifier = 0.9f;
        /// <summary>
        /// This count is static, so every instance shares it, and nothing here ever lowers it.
        /// </summary>
        public static int freezeCount;

        protected override async Task Execute()
        {
            if (duration <= 0)
                return;

            float freezeLength = duration;
            // With duration 0.1 and modifier 0.9, the third freeze (count 2) lasts 0.1 × 0.9 × 0.9
            // = 0.081 before the global multiplier.
            for (int i = 0; i < freezeCount; ++i)
            {
                freezeLength *= repeatedFreezeLengthModifier;
            }
            World.Freeze(freezeLength * GameManager.I.freezeFrameMultiplier);

            freezeCount++;
        }
    }
}
