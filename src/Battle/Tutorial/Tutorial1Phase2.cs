/*
 * Pass-through tutorial phase: it advances to the next phase as soon as it begins.
 */
using System;

namespace BeastBreaker.Battle.Tutorial
{
    [Serializable]
    internal sealed class Tutorial1Phase2 : Shared.Tutorial.TutorialPhase
    {
        public override void OnBegin()
        {
            NextPhase();
        }

        public override void OnEnd()
        {
        }
    }
}
