/*
 * Runs the scoring screen: it shows the view, waits until the view raises onContinue, and then
 * hides the view without awaiting it.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Scoring
{
	public class ScoringScreenController : MonoBehaviour
	{
		[SerializeField] private ScoringScreenView view;
		private bool readyToContinue;

		public int gainedRenown => view.gainedRenown;

		private void OnEnable()
		{
			view.onContinue += OnContinue;
		}

		private void OnDisable()
		{
			view.onContinue -= OnContinue;
		}

		private void OnContinue() => readyToContinue = true;

		/// <summary>
		/// The post-battle dialogue trigger is awaited before waiting for Continue. The player may
		/// press Continue earlier, because the flag is set as soon as the event fires.
		/// </summary>
		public async Task Resolve(SceneData sceneData)
		{
			await view.Show(sceneData);

			await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.BattleScreenShown);
			await Await.Until(() => readyToContinue);
			AsyncUtils.FireAndForget(() => view.Hide());
		}

		/// <summary>
		/// Unlike Resolve, this shows only the pin and triggers no dialogue.
		/// </summary>
		public async Task ResolvePinOnly()
		{
			await view.ShowPinOnly();
			await Await.Until(() => readyToContinue);
			AsyncUtils.FireAndForget(() => view.Hide());
		}
	}
}
