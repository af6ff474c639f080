/*
 * Plays battle dialogue in response to fight events. Start only hooks the fight-start event. When
 * the fight starts, it hooks the beast's core-death and condition events, the avatar's attacked
 * event and the dialogue manager's script event, and limits dialogue access points to the avatar's
 * companions. Each fight handler fires a trigger on the dialogue manager, and script batches go to
 * PlayDialogue. The isPlayingDialogue flag is held by PlayDialogue for its whole run and waited on
 * by the handlers, while OnDestroy removes every subscription.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Dialogue;
using BeastBreaker.Records;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using static Galnefen.AsyncUtils;

namespace BeastBreaker
{
    namespace Battle
    {
        public class BattleDialogueTriggers : MonoBehaviour
        {
            [SerializeField] AssetReferenceGameObject dialogueOverlay;
            /// <summary>
            /// True from the start to the end of PlayDialogue; the fight handlers poll it, so their
            /// tasks stay pending while a conversation runs.
            /// </summary>
            bool isPlayingDialogue = false;

            void Start()
            {
                FightManager.I.onFightStart += OnFightStart;
            }
            private void OnDestroy()
            {
                // The fight manager, beast, avatar and global data are each null-checked before
                // unsubscribing, since any of them may already be gone at teardown.
                if(FightManager.I != null)
                {
                    FightManager.I.onFightStart -= OnFightStart;
                    if(FightManager.I.beast != null)
                    {
                        FightManager.I.beast.onCoreDie -= OnCoreDie;
                        FightManager.I.beast.onGainCondition -= OnGainCondition;
                    }
                    if(FightManager.I.avatar != null)
                    {
                        FightManager.I.avatar.entity.onAttacked -= OnAttacked;
                    }
                }
                if(GlobalGameData.isValid && GlobalGameData.I.dialogueManager != null)
                {
                    GlobalGameData.I.dialogueManager.onScriptEventsTriggered -= OnScriptsTriggered;
                }
            }
            public async Task PlayDialogue(params DialogueScriptMetadata[] scripts)
            {
                isPlayingDialogue = true;

                // The overlay prefab is loaded into the Battle group and instantiated once, then
                // reused for every script in the batch.
                var overlayObj = Instantiate(await BBAssetManager.I.Load<GameObject>(dialogueOverlay, BBAssetGroup.Battle, "dialogue overlay"));
                var overlay = overlayObj.GetComponent<DialogueOverlayController>();

                var scriptIndex = 0;
                foreach (var script in scripts)
                {
                    var data = await BBAssetManager.I.Load<Data.DialogueDataObj>(script.dialogueData, BBAssetGroup.Battle, "dialogue data scriptable object");

                    // Music stays None unless the fight is over and the first line does not ask
                    // for no music; the current track is then recorded and played again unless the
                    // background is Battle.
                    Data.MusicTrack music = Data.MusicTrack.None;
                    if(FightManager.I.isFightOver && data.data.lines[0].effect != Data.DialogueEffectType.NoMusic)
                    {
                        music = SoundController.I.GetCurrentMusicTrack();
                        if(script.background != DialogueBackground.Battle)
                            SoundController.I.PlayMusic(music);
                    }

                    // The final flag is true only for the last script after the fight ends: with
                    // three scripts it is passed as false, false, true.
                    await overlay.PlayConversation(data, script.background, FightManager.I.isFightOver && scriptIndex == scripts.Length-1);
                    GlobalGameData.I.dialogueManager.CompleteEvent(script.id);

                    // set people playing music back to what it should be
                    if(FightManager.I.willChainQuest)
                    {
                        // With a chained quest, the recorded track is restarted only if the
                        // conversation left a different track playing.
                        if(music != SoundController.I.GetCurrentMusicTrack() && music != Data.MusicTrack.None)
                        {
                            SoundController.I.StopMusic(SoundController.I.GetCurrentMusicTrack());
                            SoundController.I.PlayMusic(music);
                        }
                    }
                    else
                    {
                        // Without a chained quest the recorded track is stopped; if the fight was
                        // not over, music is None and nothing is touched.
                        if (music != Data.MusicTrack.None)
                            SoundController.I.StopMusic(music);
                    }
                    
                    scriptIndex++;
                }

                // With an empty script array the overlay is still loaded, shown and destroyed
                // here, and the Battle group holding the overlay and dialogue data is then
                // unloaded.
                Destroy(overlay.gameObject);
                BBAssetManager.I.Unload(BBAssetGroup.Battle);

                isPlayingDialogue = false;
            }

            async Task OnFightStart()
            {
                FightManager.I.beast.onCoreDie += OnCoreDie;
                FightManager.I.beast.onGainCondition += OnGainCondition;
                FightManager.I.avatar.entity.onAttacked += OnAttacked;

                GlobalGameData.I.dialogueManager.onScriptEventsTriggered += OnScriptsTriggered;

                // Every access point is turned off first, so only those keyed by the ids of the
                // avatar's current companions stay enabled.
                GlobalGameData.I.dialogueManager.DisableAllAccessPoints();
                foreach(var companion in FightManager.I.avatar.companions)
                {
                    GlobalGameData.I.dialogueManager.EnableAccessPoint(companion.companionData.id);
                }
            }
            async Task OnScriptsTriggered(DialogueScriptMetadata[] scripts)
            {
                await PlayDialogue(scripts);
            }
            async Task OnAttacked(AttackRecord record)
            {
                if(record.attackingEntity != null && record.attackingEntity.isBeastComponent)
                {
                    // delayed to allow scene to become visible
                    FireAndForget(() => GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.TookDamage));
                    // Waiting one update before polling lets any dialogue the trigger starts set
                    // isPlayingDialogue; the task then completes only once that dialogue has
                    // finished.
                    await Await.NextUpdate();

                    await Await.Until(() => !isPlayingDialogue);
                }
            }
            async Task OnGainCondition(BeastCondition condition)
            {
                // delayed to allow scene to become visible
                FireAndForget(() => GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.GainedCondition));
                await Await.NextUpdate();

                await Await.Until(() => !isPlayingDialogue);
            }
            async Task OnCoreDie(BeastCore core)
            {
                // The core-death trigger is skipped once the beast's death animation has begun.
                if (!FightManager.I.beast.deathEffect.hasBegunDeathAnimation)
                {
                    // delayed to allow scene to become visible
                    FireAndForget(() => GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.CoreDied));
                    await Await.NextUpdate();

                    await Await.Until(() => !isPlayingDialogue);
                }
            }
        }
    }
}
