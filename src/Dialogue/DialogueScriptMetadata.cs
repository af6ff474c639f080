using System;
using BeastBreaker.AssetManagement;

namespace BeastBreaker.Dialogue
{
    // One dialogue script: the trigger that plays it and the dialogue it shows.
    [Serializable]
    public class DialogueScriptMetadata
    {
        public string id;
        public DialogueScriptTrigger trigger;
        public AssetReferenceDialogueData dialogueData = new AssetReferenceDialogueData("");
        public DialogueBackground background;
        // When set, the script plays only while this access point (a companion id) is enabled.
        public string accessPoint;
    }
}
