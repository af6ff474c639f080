/*
 * On Trigger, picks every registered script with that trigger that is not completed and whose
 * access point is empty or enabled. One batch plays at a time, guarded by currentlyPlayingId, and
 * a batch refused in the meantime is not queued. The batch goes to each subscriber in turn, and
 * completion is left to them. Without subscribers, the manager logs each script's lines and
 * completes each script itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Dialogue
{
    // Plays the dialogue scripts whose trigger fires. A script plays once: its handler marks it
    // complete, and a completed script is not triggered again.
    public class DialogueManager
    {
        /// <summary>
        /// Null entries are allowed, because Trigger skips them.
        /// </summary>
        public List<DialogueScriptMetadata> scripts = new List<DialogueScriptMetadata>();

        // The id of the script being played, null when none is.
        public string currentlyPlayingId { get; private set; }

        // Raised with the scripts a trigger starts; Trigger completes after every handler has.
        public event Func<DialogueScriptMetadata[], Task> onScriptEventsTriggered;

        private readonly HashSet<string> completedIds = new HashSet<string>();
        private readonly HashSet<string> enabledAccessPoints = new HashSet<string>();

        /// <summary>
        /// Scripts with no access point are unaffected. Scripts that name one stay ineligible until
        /// it is enabled again.
        /// </summary>
        public void DisableAllAccessPoints()
        {
            enabledAccessPoints.Clear();
        }

        public void EnableAccessPoint(string accessPoint)
        {
            enabledAccessPoints.Add(accessPoint);
        }

        /// <summary>
        /// Adding an id twice is harmless, and the id need not match any script.
        /// </summary>
        public void CompleteEvent(string id)
        {
            completedIds.Add(id);
        }

        public async Task Trigger(DialogueScriptTrigger trigger)
        {
            DialogueScriptMetadata[] ready = scripts
                .Where(s => s != null && s.trigger == trigger && !completedIds.Contains(s.id)
                    && (string.IsNullOrEmpty(s.accessPoint) || enabledAccessPoints.Contains(s.accessPoint)))
                .ToArray();
            if (ready.Length == 0)
            {
                return;
            }
            // This is checked after filtering, so a trigger with nothing ready returns quietly
            // even while a script plays. Scripts skipped here stay uncompleted and can play on a
            // later firing of the same trigger.
            if (currentlyPlayingId != null)
            {
                Debug.Log($"Dialogue trigger {trigger} skipped while \"{currentlyPlayingId}\" plays");
                return;
            }

            // Only the first script's id is recorded, though the whole batch plays.
            currentlyPlayingId = ready[0].id;
            try
            {
                Debug.Log($"Dialogue trigger {trigger}: {string.Join(", ", ready.Select(s => s.id))}");

                // Without a handler (no overlay in the scene) the lines are only logged.
                Func<DialogueScriptMetadata[], Task> handlers = onScriptEventsTriggered;
                if (handlers == null)
                {
                    foreach (DialogueScriptMetadata script in ready)
                    {
                        await LogLines(script);
                        CompleteEvent(script.id);
                    }
                    return;
                }
                // Each handler is awaited separately, since awaiting the multicast delegate
                // directly would only wait on the last handler's task.
                foreach (Func<DialogueScriptMetadata[], Task> handler in handlers.GetInvocationList())
                {
                    await handler(ready);
                }
            }
            finally
            {
                // This runs even when a handler throws, so one failure does not block every later
                // trigger.
                currentlyPlayingId = null;
            }
        }

        /// <summary>
        /// A missing or invalid reference logs nothing, and a failed load logs a warning instead of
        /// passing the exception on.
        /// </summary>
        private async Task LogLines(DialogueScriptMetadata script)
        {
            if (script.dialogueData == null || !script.dialogueData.RuntimeKeyIsValid())
            {
                return;
            }
            DialogueDataObj dialogue;
            try
            {
                dialogue = await BBAssetManager.I.Load<DialogueDataObj>(script.dialogueData, BBAssetGroup.Current, $"dialogue data for script \"{script.id}\"");
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Dialogue \"{script.id}\" has no readable lines: {e.Message}");
                return;
            }
            foreach (DialogueLineData line in dialogue.data.lines)
            {
                Debug.Log($"Dialogue: {line.actor}: {line.text}");
            }
        }
    }
}
