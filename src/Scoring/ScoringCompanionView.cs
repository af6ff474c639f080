/*
 * Chooses and shows one end-of-battle dialogue line with the speaker's portrait. Without a quest,
 * a random companion (or skipFallback when the avatar has none) supplies random win and lose
 * lines. With a quest, the quest's lines are used when their keys are valid. The line matching the
 * end condition is loaded, its first entry's text is shown, the companion is loaded by actor name
 * if none was picked, and their sprite prefab is spawned with the line's expression. Setup is
 * async void, so it returns before loading ends, and Show only runs the fade.
 */
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Characters;
using BeastBreaker.Shared;
using BeastBreaker.Data;
using BeastBreaker.AssetManagement;
using UnityEngine;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.Scoring
{
	/// <summary>
	/// This is the view that shows the companion's portrait, name and a line of dialogue
	/// </summary>
	public class ScoringCompanionView : MonoBehaviour, IAnimatedView
	{
		[SerializeField]
		private RectTransform portraitParent;
		
		[SerializeField]
		private TextView textView;
		
		[SerializeField]
		private CompanionData skipFallback;

		[SerializeField]
		private CanvasGroupFader fader;
		
		[SerializeField]
		private bool hideIfNoLineFound = false;
		
		private CharacterSpriteCollection characterSprites;
		
		public async void Setup(EndCondition endCondition)
		{
			CompanionData companion = null;
			AssetReferenceDialogueData winLine = null;
			AssetReferenceDialogueData loseLine = null;

			var expData = GlobalGameData.I.selectedExpedition;
			var quest = expData.quest;
			if (quest == null)
			{
				// Find a companion and ask them what they think of the battle outcome
				companion = FightManager.I.avatar.companions.Count == 0 ? skipFallback : FightManager.I.avatar.companions.PickRandom().companionData;
				
				// Pick a random line for that companion
				winLine = companion.battleWinLines.PickRandom();
				// Both lines are picked up front, and the end condition chooses between them
				// below.
				loseLine = companion.battleLoseLines.PickRandom();
			}
			else
			{
				// Use quest's defined battle end line
				if (quest.battleWinLine.RuntimeKeyIsValid())
				{
					winLine = quest.battleWinLine;
				}
				
				if (quest.battleLoseLine.RuntimeKeyIsValid())
				{
					loseLine = quest.battleLoseLine;
				}
			}

			// Fetch the line data based on the existing reference
			var line = endCondition == EndCondition.BEAST_DIED ? winLine : loseLine;
			// In the quest path a line stays null when its key is invalid. The view then hides or
			// shows an error text, depending on hideIfNoLineFound.
			if (line == null || !line.RuntimeKeyIsValid())
			{
				if (hideIfNoLineFound)
				{
					gameObject.SetActive(false);
				}
				else
				{
					textView.SetString("ERROR: End of battle dialogue is missing");
				}
				return;
			}
			
			var data = await BBAssetManager.I.Load<DialogueDataObj>(line, BBAssetGroup.Battle, "end of combat dialogue data");
			// Only the first line of the dialogue is shown, so the data must hold at least one
			// line.
			var lineData = data.data.lines[0];
			textView.SetString(lineData.text);
			// Only the quest path reaches this with no companion. There the speaker is loaded from
			// the address "Companions/" plus the line's actor.
			if (companion == null)
			{
				companion = await BBAssetManager.I.Load<CompanionData>("Companions/" + lineData.actor, BBAssetGroup.Battle, $"{lineData.actor} companion data during end of combat");
			}
			
			// Load the sprite collection prefab
			var assetReference = companion.spritesPrefab;
			var spriteCollectionPrefab = await BBAssetManager.I.Load<GameObject>(assetReference, BBAssetGroup.Battle, $"sprite prefab for companion \"{companion.name}\" during end of combat");
			
			// The portrait is spawned under portraitParent with worldPositionStays false, so it
			// takes the parent's local layout.
			var spawned = Instantiate(spriteCollectionPrefab, portraitParent, false);
			characterSprites = spawned.GetComponent<CharacterSpriteCollection>();
			characterSprites.assetGroup = BBAssetGroup.Battle;
			
			characterSprites.SetExpression(lineData.expression);
		}

		public async Task Show(CancellationToken cancellationToken)
		{
			await fader.Show(cancellationToken);
		}

		public void Skip()
		{
			fader.Skip();
		}
	}
}
