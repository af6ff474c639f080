using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using BeastBreaker.UI;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Shared.Tutorial
{
    // Base of a battle tutorial prefab. FightManager instantiates it before onFightStart; Init runs
    // in Awake, and the phases run one after another through NextPhase.
    public abstract class TutorialController : MonoBehaviour
    {
        public bool canLoseFight = true;
        public bool allowAbandonExpedition = true;
        public bool allowBeastRampage = true;

        [SerializeField] private DialogueOverlayController dialogueOverlay;

        private readonly List<TutorialPhase> phases = new List<TutorialPhase>();
        private int phaseIndex = -1;

        public abstract bool shouldShowScoringScreen { get; }
        public TutorialPhase currentPhase { get; private set; }

        protected abstract void Init();

        protected virtual void Awake()
        {
            Init();
        }

        protected void SetupPhases(params TutorialPhase[] phases)
        {
            this.phases.Clear();
            this.phases.AddRange(phases);
            phaseIndex = -1;
            currentPhase = null;

            foreach (TutorialPhase phase in phases)
                phase.Init(this);
        }

        // Ends the current phase and begins the next one. A phase may call this from its own
        // OnBegin; the nested call then moves on past it. After the last phase nothing runs.
        public Task NextPhase()
        {
            if (currentPhase != null)
                currentPhase.OnEnd();

            phaseIndex++;
            currentPhase = phaseIndex < phases.Count ? phases[phaseIndex] : null;

            if (currentPhase != null)
            {
                Debug.Log($"Tutorial: phase {phaseIndex + 1} of {phases.Count} ({currentPhase.GetType().Name})");
                currentPhase.OnBegin();
            }
            else
            {
                Debug.Log("Tutorial: all phases done");
            }

            return Task.CompletedTask;
        }

        // Plays one conversation on the dialogue overlay and returns when it has been read.
        public async Task ShowConvo(AssetReferenceDialogueData dialogue)
        {
            if (dialogue == null || !dialogue.RuntimeKeyIsValid())
            {
                Debug.LogWarning("Tutorial: conversation has no dialogue data");
                return;
            }

            DialogueDataObj data = await BBAssetManager.I.Load<DialogueDataObj>(dialogue, BBAssetGroup.Battle, "tutorial dialogue data");

            if (dialogueOverlay == null)
                dialogueOverlay = gameObject.AddComponent<DialogueOverlayController>();

            await dialogueOverlay.PlayConversation(data, DialogueBackground.Battle, false);
        }

        // Returns once the player has opened the tooltip. A given prompt is hidden as soon as the
        // tooltip shows.
        public async Task WaitForTooltip(ShowTooltipWhenSelected tooltip, TutorialPrompt prompt = null)
        {
            bool opened = tooltip.isShowing;
            System.Action onShow = () => opened = true;
            tooltip.onShow += onShow;

            await Await.Until(() => opened);

            tooltip.onShow -= onShow;
            if (prompt != null)
                await prompt.Hide();
        }

        // Called by FightManager when the fight ends: every prompt of the tutorial is hidden.
        public void Hide()
        {
            foreach (TutorialPrompt prompt in GetComponentsInChildren<TutorialPrompt>(true))
                Galnefen.AsyncUtils.FireAndForget(prompt.Hide);
        }
    }
}
