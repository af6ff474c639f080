/*
 * Shows the icon of a clue found while tracking, and fades it in or skips the fade only when a
 * clue was found.
 */
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.UI;

using BeastBreaker.Shared;

namespace BeastBreaker.Scoring
{
	public class CollectedCluesView : MonoBehaviour, IAnimatedView
	{
		[SerializeField]
		private Image clueIcon;

		[SerializeField]
		private CanvasGroupFader fader;

		private bool hasClue;
		
		public void SetData(TrackingData trackingData)
		{
			hasClue = trackingData.didFindClue;
			// With no clue the object is hidden and hasClue stays false, so Show and Skip return
			// at once.
			gameObject.SetActive(hasClue);
			
			if (hasClue)
			{
				var clueQuest = trackingData.clueQuest;
				// The index is clamped to the icon array: a clueIndex of 5 with 3 icons shows icon
				// 2, and a negative index shows icon 0.
				var iconReference = clueQuest.clues.icons[Mathf.Clamp(trackingData.clueIndex, 0, clueQuest.clues.icons.Length - 1)];
				
				// The sprite is assigned inside the load callback rather than when SetData
				// returns.
				BBAssetManager.I.Load<Sprite>(iconReference, (asset) =>
				{
					clueIcon.sprite = asset;
				}, BBAssetGroup.BOOT, "scoring screen clue icon");
			}
		}

		public async Task Show(CancellationToken cancellationToken)
		{
			if (!hasClue)
			{
				return;
			}
			
			await fader.Show(cancellationToken);
		}

		public void Skip()
		{
			if (!hasClue)
			{
				return;
			}
			
			fader.Skip();
		}
	}
}
