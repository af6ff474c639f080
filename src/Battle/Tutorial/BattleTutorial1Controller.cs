/*
 * Runs the first battle tutorial: Init registers the ten phases in order and hooks fight events so
 * the player cannot lose. Fight start advances to the next phase. On the first full turn, a hit
 * that would destroy a core has its damage set to zero. Any rampage loss is gained straight back.
 * Player death is hidden by a fade to black while the avatar is resurrected at the ambush point
 * with actions refilled, then the screen fades back. OnDestroy unhooks the same handlers.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Enemies.Units;
using BeastBreaker.Enemies.Units.Bosses;
using BeastBreaker.Interactions;
using BeastBreaker.Player;
using BeastBreaker.Player.Scriptables;
using BeastBreaker.Progression;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Settings;
using BeastBreaker.Shared;
using BeastBreaker.Shared.Analytics.TutorialMessages;
using BeastBreaker.Shared.Elements;
using BeastBreaker.Shared.Serialization;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.Trinkets;
using BeastBreaker.UI;
using DG.Tweening;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using UnityEngine.EventSystems;
using Galnefen;
using Debug = UnityEngine.Debug;

namespace BeastBreaker.Battle.Tutorial
{
    public class BattleTutorial1Controller : TutorialController
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private CanvasGroup fadeToBlack;

        [SerializeField] private Tutorial1Phase1 phase1;
        [SerializeField] private Tutorial1Phase2 phase2;
        [SerializeField] private Tutorial1Phase3 phase3;
        [SerializeField] private Tutorial1Phase4 phase4;
        [SerializeField] private Tutorial1Phase5 phase5;
        [SerializeField] private Tutorial1Phase6 phase6;
        [SerializeField] private Tutorial1Phase7 phase7;
        [SerializeField] private Tutorial1Phase8 phase8;
        [SerializeField] private Tutorial1Phase9 phase9;
        [SerializeField] private Tutorial1Phase10 phase10;
        
        public override bool shouldShowScoringScreen => false;

        protected override void Init()
        {
            SetupPhases(new TutorialPhase[]
            {
                phase1, phase2, phase3, phase4, phase5, phase6, phase7, phase8, phase9, phase10
            });
            
            canvas.worldCamera = Camera.main;

            FightManager.I.onFightStart += NextPhase;
            FightManager.I.flee.onLose += OnRampageLose;
            FightManager.I.avatar.entity.onPostDie += OnPlayerDied;
            foreach (var core in FightManager.I.beast.allCores)
                core.entity.onAttacked += OnCoreAttacked;
        }

        private void OnDestroy()
        {
            // Skips unsubscribing when the FightManager singleton is already gone, since the lines
            // below would dereference it.
            if (FightManager.I == null)
                return;
            
            FightManager.I.onFightStart -= NextPhase;
            FightManager.I.flee.onLose -= OnRampageLose;
            FightManager.I.avatar.entity.onPostDie -= OnPlayerDied;
            foreach (var core in FightManager.I.beast.allCores)
                core.entity.onAttacked -= OnCoreAttacked;
        }
        
        private async Task OnCoreAttacked(AttackRecord record)
        {
            // Only while fullTurnCount is 0: a hit whose damage is at least the core's remaining
            // health, e.g. 10 damage against 8 health, is reduced to 0 so the core survives.
            if (FightManager.I.fullTurnCount == 0 && record.targetEntity.health <= record.damage)
            {
                await record.damage.SetAmount(0);
            }
        }

        /// <summary>
        /// Regains exactly the amount lost; Abs keeps the gained amount positive whatever sign the
        /// change is recorded with.
        /// </summary>
        private async Task OnRampageLose(ResourceChangeRecord record)
        {
            // It tutorial the rampage cannot fall
            await FightManager.I.flee.Gain(Mathf.Abs(record.changeAmount), false);
        }

        private async Task OnPlayerDied(DeathRecord record)
        {
            await new WaitForTween(fadeToBlack.DOFade(1, 1));

            // Resurrection is started without being awaited, so the move and refill below happen
            // while the screen is still black.
            AsyncUtils.FireAndForget(() => FightManager.I.avatar.entity.Resurrect(0));
            FightManager.I.avatar.transform.position = FightManager.I.beast.avatarSpawnPoints.ambushPoint;
            // Grant full essence
            await FightManager.I.avatar.actions.FillToMax();
            await Await.Seconds(0.5f);

            await new WaitForTween(fadeToBlack.DOFade(0, 1));
        }
    }
}
