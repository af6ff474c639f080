using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.UI;

namespace BeastBreaker.Shared.Tutorial
{
    // One step of a tutorial, serialized inside its controller. The controller calls Init once,
    // then OnBegin when the phase starts and OnEnd when it is left.
    [Serializable]
    public abstract class TutorialPhase
    {
        protected TutorialController controller { get; private set; }

        public void Init(TutorialController controller)
        {
            this.controller = controller;
        }

        public abstract void OnBegin();
        public abstract void OnEnd();

        protected void NextPhase()
        {
            controller.NextPhase();
        }

        protected Task ShowConvo(AssetReferenceDialogueData dialogue)
        {
            return controller.ShowConvo(dialogue);
        }

        protected Task WaitForTooltip(ShowTooltipWhenSelected tooltip, TutorialPrompt prompt = null)
        {
            return controller.WaitForTooltip(tooltip, prompt);
        }
    }
}
