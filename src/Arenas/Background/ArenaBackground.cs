/*
 * Scales the background uniformly so the camera's view fits inside its texture, less a buffer. It
 * rescales on enable, when the screen size changes and when a fight starts, and it unsubscribes on
 * disable.
 */
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Arenas.Background {
	public class ArenaBackground : MonoBehaviour {
		private const float BACKGROUND_BUFFER = 100;
		public SpriteRenderer backgroundSprite;

		private void OnEnable() {
			UpdateScale();
			PlatformState.onChangeScreenSize += UpdateScale;
			if (FightManager.I != null) FightManager.I.onFightStart += UpdateScale;
		}

		private void OnDisable() {
			PlatformState.onChangeScreenSize -= UpdateScale;
			if (FightManager.I != null) FightManager.I.onFightStart -= UpdateScale;
		}

		private void UpdateScale() {
			var maxWidth = backgroundSprite.sprite.texture.width - BACKGROUND_BUFFER;
			var maxHeight = backgroundSprite.sprite.texture.height - BACKGROUND_BUFFER;
			var cameraSize = Camera.main.orthographicSize;
			var screenRatio = (float)Screen.width / Screen.height;
			var cameraWidth = cameraSize * screenRatio;
			var maxRatioWidth = cameraWidth / maxWidth;
			var maxRatioHeight = cameraSize / maxHeight;
			// With a 2100×1100 texture, orthographic size 5 and a 16:9 screen, the ratios are
			// 8.89/2000 and 5/1000, so the scale is 0.005.
			var scaleMultiplier = Mathf.Max(maxRatioWidth, maxRatioHeight);
			transform.localScale = Vector3.one * scaleMultiplier;
		}
	}
}
