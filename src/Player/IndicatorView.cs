/*
 * Animates a sprite marker that spins clockwise and pulses in size every frame, and fades it in on
 * Show and out on Hide with DOTween. When autoHide is set, Show starts a countdown that Update
 * runs down, calling Hide once it passes zero.
 */
using DG.Tweening;
using UnityEngine;

namespace BeastBreaker.Player
{
    
    public class IndicatorView : MonoBehaviour
    {
        [SerializeField] private float autoHideTime = 2f;
        [SerializeField] private float fadeInDuration = 0.2f;
        [SerializeField] private float fadeOutDuration = 0.5f;
        
        [SerializeField] private float rotateSpeed = 360f;
        [SerializeField] private float pulseSpeed = 1f;
        [SerializeField] private float pulseMagnitude = 0.2f;
        [SerializeField] private bool autoHide;

        private SpriteRenderer spriteRenderer;
        private Vector3 baseScale;
        /// <summary>
        /// Positive only while a countdown runs; Update stops counting once it drops below zero, so
        /// Hide fires once per Show.
        /// </summary>
        private float autoHideTimer;

        private void Awake()
        {
            baseScale = transform.localScale;
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            if (autoHideTimer > 0)
            {
                autoHideTimer -= Time.deltaTime;
                if (autoHideTimer < 0)
                {
                    Hide();
                }
            }

            transform.Rotate(-Vector3.forward * rotateSpeed * Time.deltaTime, Space.World);
            // Each axis oscillates by up to pulseMagnitude around the scale captured in Awake;
            // base 1 and magnitude 0.2 gives 0.8 to 1.2.
            transform.localScale = baseScale + Vector3.one * Mathf.Sin(Time.time * pulseSpeed) * pulseMagnitude;
        }

        public void Show()
        {
            // Completing any running fade first makes an interrupted fade jump to its end before
            // the new fade starts from there.
            spriteRenderer.DOKill(true);
            spriteRenderer.DOFade(1f, fadeInDuration);
            if (autoHide)
            {
                autoHideTimer = autoHideTime;
            }
        }

        public void Hide()
        {
            spriteRenderer.DOKill(true);
            spriteRenderer.DOFade(0f, fadeOutDuration);
        }
    }
}
