/*
 * Stages the opening of the conditions tutorial fight and hands over to the next phase as soon as
 * the first player turn starts.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Resources;
using BeastBreaker.Shared.Dialog;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Battle.Tutorial
{
	[Serializable]
	sealed class ConditionsTutorialPhase1 : TutorialPhase
	{
		public override async void OnBegin()
		{
			var beast = FightManager.I.beast;
			var avatar = FightManager.I.avatar;
			// As in the bow tutorial, the beast is frozen and moved off-stage while the avatar is
			// set up.
			beast.animator.speed = 0;
			beast.transform.position = Vector3.right * beast.arenaSize * 2;

			// Cores whose tile data is not among the beast's vitals stop dropping motes; vital
			// cores are left alone.
			foreach(var core in beast.allCores)
			{
				if(!beast.vitals.Contains(core.tile.data) && core.TryGetComponent<MoteDropper>(out var dropper))
				{
					dropper.PreventMotesFromDropping();
				}
			}

			FightManager.I.SetupAvatar(IntroMode.UnawareIntro);
			beast.transform.position = Vector3.zero;
			beast.animator.speed = 1;
			FightManager.I.RunFightLoop(IntroMode.UnawareIntro, false);
			// Any player turn start ends this phase; OnEnd unsubscribes it.
			FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
		}

		public override void OnEnd()
		{
			FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
		}

		async Task OnPlayerTurnStart()
		{
			NextPhase();
		}
	}
}
