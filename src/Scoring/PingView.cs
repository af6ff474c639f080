/*
 * Pooled UI element: each Animate call resets it to its rest position, tweens it up to targetY
 * over duration seconds, then despawns it.
 */
using DG.Tweening;
using Promises;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring
{
	public class PingView : MonoBehaviour	
	{
		[SerializeField]
		private PrefabPool parentPool;

		[SerializeField]
		private float targetY = 50f;

		[SerializeField]
		private float duration = 0.2f;

		private Vector2 startPos;

		private RectTransform rectTransform;

		private void Awake()
		{
			rectTransform = transform as RectTransform;
			// The rest position is captured once in Awake, so every reuse from the pool starts
			// from the same spot.
			startPos = rectTransform.anchoredPosition;
		}

		public async void Animate()
		{
			rectTransform.anchoredPosition = startPos;

			await rectTransform.DOAnchorPosY(targetY, duration).WaitForCompletion();
			// The element is returned to its pool only after the tween completes.
			parentPool.Despawn(gameObject);
		}
	}
}
