/*
 * Runs the fourth battle tutorial. Init registers its one phase and subscribes to fight start and
 * the avatar's post-death event, and OnDestroy removes both subscriptions. At fight start the
 * beast is frozen and parked away from the origin while the avatar gets an unaware intro, then it
 * is restored, the fight loop starts and phase1 begins. A player death is hidden behind a fade to
 * black while the avatar is revived at the ambush point with full actions.
 */
#region

using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Records;
using BeastBreaker.Shared.Tutorial;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using Galnefen;

#endregion

namespace BeastBreaker.Battle.Tutorial
{
    public class BattleTutorial4Controller : TutorialController
    {
        [SerializeField] private Tutorial4Phase1 phase1;
        [SerializeField] private CanvasGroup fadeToBlack;

        public override bool shouldShowScoringScreen => true;


        protected override void Init()
        {
            SetupPhases(phase1);
            FightManager.I.onFightStart += OnFightStart;
            FightManager.I.avatar.entity.onPostDie += OnPlayerDied;
        }


        private void OnDestroy()
        {
            // With FightManager.I null the unsubscribes below would dereference it, so there is
            // nothing to undo.
            if (FightManager.I == null)
                return;

            FightManager.I.onFightStart -= OnFightStart;
            FightManager.I.avatar.entity.onPostDie -= OnPlayerDied;
        }


        private async Task OnFightStart()
        {
            var beast = FightManager.I.beast;
            var avatar = FightManager.I.avatar;

            // SetupAvatar runs while the beast sits twice its arena size along X with its
            // animation stopped; only afterwards is it put back at the origin and unfrozen.
            beast.animator.speed = 0;
            beast.transform.position = Vector3.right * beast.arenaSize * 2;
            FightManager.I.SetupAvatar(IntroMode.UnawareIntro);
            beast.transform.position = Vector3.zero;
            beast.animator.speed = 1;

            beast.regrowSpeedMod = 0.2f;

            // NextPhase follows the RunFightLoop call directly, so phase1 begins as the loop
            // starts.
            FightManager.I.RunFightLoop(IntroMode.UnawareIntro, false);
            NextPhase();
        }


        private async Task OnPlayerDied(DeathRecord record)
        {
            // Each fade lasts one second, and the avatar is revived and moved only once the screen
            // is fully black.
            await new WaitForTween(fadeToBlack.DOFade(1, 1));

            await FightManager.I.avatar.entity.Resurrect(0);
            FightManager.I.avatar.transform.position =
                FightManager.I.beast.avatarSpawnPoints.ambushPoint;
            await FightManager.I.avatar.actions.FillToMax();
            await Await.Seconds(0.5f);
            
            await new WaitForTween(fadeToBlack.DOFade(0, 1));
        }
    }
}
