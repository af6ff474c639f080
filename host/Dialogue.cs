using System.Linq;
using System.IO;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using UnityEngine;

namespace Host
{
    // The music and the battle's dialogue scripts, as the game's biome, expedition and story data hold them: the
    // biome's overworld, win and lose tracks, the expedition's track, and (with `--dialogue`) one script per battle
    // trigger. The overworld track plays as the Battle scene loads; MusicPrinter shows each change of music.
    public static class Dialogue
    {
        public static void Apply(Prefabs prefabs, Options options, GlobalGameData data)
        {
            prefabs.biome.musicTrack = MusicTrack.Overworld;
            prefabs.biome.winTrack = MusicTrack.Win;
            prefabs.biome.loseTrack = MusicTrack.Lose;
            data.selectedExpedition.musicTrack = MusicTrack.Expedition;
            SoundController.I.StopMusic(SoundController.I.GetCurrentMusicTrack());
            SoundController.I.PlayMusic(prefabs.biome.musicTrack);
            if (!options.dialogue)
            {
                return;
            }
            Script(data, DialogueScriptTrigger.OnFightFirstPlayerTurn, "Hunter: There it is. Mind its claws.", "Hunter: Break the scales, then the core.");
            Script(data, DialogueScriptTrigger.TookDamage, "Hunter: Ouch! It hits hard.");
            Script(data, DialogueScriptTrigger.GainedCondition, "Hunter: That left a mark on it.");
            Script(data, DialogueScriptTrigger.CoreDied, "Hunter: One core down!");
            Script(data, DialogueScriptTrigger.OnFightWin, "Hunter: It's over. Back to town.");
            Script(data, DialogueScriptTrigger.OnFightQuestFailed, "Hunter: Too strong for now. Back to town.");
            Script(data, DialogueScriptTrigger.BattleScreenShown, "Hunter: Let's see how that went.");
        }

        // A script played once on its trigger; its conversation in the catalog under "dialogue-<trigger>", each line "actor: text".
        private static void Script(GlobalGameData data, DialogueScriptTrigger trigger, params string[] lines)
        {
            DialogueDataObj dialogue = ScriptableObject.CreateInstance<DialogueDataObj>();
            dialogue.name = trigger.ToString();
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                dialogue.data.lines.Add(new DialogueLineData { actor = line.Substring(0, colon), text = line.Substring(colon + 1).Trim() });
            }
            UnityEngine.AddressableAssets.Addressables.catalog["dialogue-" + trigger] = dialogue;
            data.dialogueManager.scripts.Add(new DialogueScriptMetadata { id = trigger.ToString(), trigger = trigger, dialogueData = new AssetReferenceDialogueData("dialogue-" + trigger) });
        }

        // In the Battle scene: prints the track that plays and its parameters whenever they change.
        public class MusicPrinter : MonoBehaviour
        {
            public TextWriter output;
            private string heard;

            private void Update()
            {
                SoundController sound = SoundController.I;
                string now = string.Join(", ", new[] { sound.GetCurrentMusicTrack().ToString() }.Concat(sound.musicParameters.Select(p => $"{p.Key} {p.Value}")));
                if (now != heard)
                {
                    heard = now;
                    output.WriteLine($"Music: {now}");
                }
            }
        }
    }
}
