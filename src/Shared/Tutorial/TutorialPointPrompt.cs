using System.Threading.Tasks;
using Galnefen;
using UnityAsync;

namespace BeastBreaker.Shared.Tutorial
{
    // A prompt pointing at something in the scene that stays up until the player confirms it:
    // Show returns only after the confirm button was pressed and the prompt is hidden again.
    public class TutorialPointPrompt : TutorialPrompt
    {
        public override async Task Show()
        {
            await base.Show();

            // Waits a frame first, so a confirm press that opened the prompt does not close it.
            do
            {
                await Await.NextUpdate();
            }
            while (!GalnefenInput.I.IsConfirmButtonDown());

            await Hide();
        }
    }
}
