/*
 * Fills the lose-screen views from the scene's battle and tracking data. It groups them into three
 * reveal phases: the result text, the collected motes and clue, and the companion's line. It
 * exposes the phases as revealPhases for a caller to play in order.
 */
using System.Collections.Generic;
using BeastBreaker.Shared;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Scoring
{
	public class ScoringLoseView : MonoBehaviour
	{
		[TextArea][SerializeField]
		private string resultPlayerDiedString;

		[TextArea][SerializeField]
		private string resultBeastFleeString;

		[Cached][SerializeField]
		private TextView resultText;

		[SerializeField]
		private CanvasGroupFader resultFader;

		[SerializeField]
		private ScoringCompanionView companionView;
		
		[SerializeField]
		private CollectedMotesView collectedMotesView;
		
		[SerializeField]
		private CollectedCluesView collectedCluesView;

		/// <summary>
		/// This is null until Show runs, and each Show builds new lists.
		/// </summary>
		public List<List<IAnimatedView>> revealPhases { get; private set; }
		
		public void Show(SceneData sceneData)
		{
			gameObject.SetActive(true);
			
			var battleData = sceneData.GetData<BattleEndData>();
			var trackingData = sceneData.GetData<TrackingData>();
			
			// What is the stage about
			switch (battleData.endCondition)
			{
				case EndCondition.AVATAR_DIED:
					resultText.SetString(resultPlayerDiedString);
					break;
				
				// For Killed and Fled, just state that the beast retreated
				case EndCondition.BEAST_DIED:
				case EndCondition.BEAST_FLED:
					resultText.SetString(resultBeastFleeString);
					break;
			}
			
			// First phase
			List<IAnimatedView> firstPhase = new List<IAnimatedView>();
			firstPhase.Add(resultFader);
			
			// Second phase
			List<IAnimatedView> secondPhase = new List<IAnimatedView>();
			// Each view gets its data before it is added, so a phase's views are ready when the
			// phase is played.
			collectedMotesView.SetData(battleData);
			secondPhase.Add(collectedMotesView);
			collectedCluesView.SetData(trackingData);
			secondPhase.Add(collectedCluesView);

			// Third Phase
			List<IAnimatedView> thirdPhase = new List<IAnimatedView>();
			// Setup is async void, so the companion's line and portrait may still be loading when
			// the phases are built.
			companionView.Setup(battleData.endCondition);
			
			thirdPhase.Add(companionView);

			// Conclude the phases
			revealPhases = new List<List<IAnimatedView>>();
			revealPhases.Add(firstPhase);
			revealPhases.Add(secondPhase);
			revealPhases.Add(thirdPhase);
		}
	}
}
