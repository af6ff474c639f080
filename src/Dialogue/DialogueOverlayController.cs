using System.Threading.Tasks;
using BeastBreaker.Data;
using Galnefen;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Dialogue
{
    // Plays a conversation over the battle. Headless: each line is logged and stays up until the
    // player presses the confirm button, as the overlay waits for the player to read on.
    public class DialogueOverlayController : MonoBehaviour
    {
        public async Task PlayConversation(DialogueDataObj dialogue, DialogueBackground background, bool isFinalConversation)
        {
            foreach (DialogueLineData line in dialogue.data.lines)
            {
                Debug.Log($"Dialogue: {line.actor}: {line.text}");

                // A press in the frame that showed the line does not skip it.
                do
                {
                    await Await.NextUpdate();
                }
                while (!GalnefenInput.I.IsConfirmButtonDown());
            }
        }
    }
}
