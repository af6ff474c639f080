/*
 * Drives the conditions tutorial as three phases started at fight start, and keeps the player in
 * the fight throughout. Rampage losses are undone before the last phase. A player death is covered
 * by a fade to black, a resurrection at the ambush point and a refill of actions.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Pickups;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using BeastBreaker.Records;
using VoPackages;

namespace BeastBreaker.Battle.Tutorial
{
	public class ConditionsTutorialBattleController : TutorialController
	{
		[SerializeField] Canvas canvas;
		[SerializeField] CanvasGroup fadeToBlack;
		[SerializeField] ConditionsTutorialPhase1 phase1;
		[SerializeField] ConditionsTutorialPhase2 phase2;
		[SerializeField] ConditionsTutorialPhase3 phase3;

		public override bool shouldShowScoringScreen => true;

		protected override void Init()
		{
			SetupPhases(new TutorialPhase[] { phase1, phase2, phase3 });
			canvas.worldCamera = Camera.main;

			FightManager.I.onFightStart += NextPhase;
			FightManager.I.flee.onLose += OnRampageLose;
			FightManager.I.avatar.entity.onPostDie += OnPlayerDied;
		}

		void OnDestroy()
		{
			if(FightManager.I == null) return;
			
			FightManager.I.onFightStart -= NextPhase;
			FightManager.I.flee.onLose -= OnRampageLose;
			FightManager.I.avatar.entity.onPostDie -= OnPlayerDied;
		}

		async Task OnRampageLose(ResourceChangeRecord record)
		{
			// Before phase3, any loss on the flee resource is undone by setting it back to the
			// beast's aggro stat.
			if(currentPhase != phase3)
			{
				await FightManager.I.flee.SetAmount(FightManager.I.beast.stats.aggro);
			}
		}

		async Task OnPlayerDied(DeathRecord record)
		{
			// Fades out over one second, then revives and repositions the avatar and refills its
			// actions while the screen is black, and fades back in after half a second.
			await new WaitForTween(fadeToBlack.DOFade(1, 1));
			AsyncUtils.FireAndForget(() => FightManager.I.avatar.entity.Resurrect(0));
			FightManager.I.avatar.transform.position = FightManager.I.beast.avatarSpawnPoints.ambushPoint;
			await FightManager.I.avatar.actions.FillToMax();
			await Await.Seconds(0.5f);
			await new WaitForTween(fadeToBlack.DOFade(0, 1));
		}
	}
}
