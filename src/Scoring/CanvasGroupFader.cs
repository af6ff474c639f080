/*
 * Fades a CanvasGroup's alpha toward 1 or 0 one frame at a time, using fadeId as a generation
 * counter. Each Fade, Skip or instant Hide bumps it, and a running fade that sees a newer id stops
 * without touching alpha, so the latest call wins.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    // Fades a CanvasGroup in (Show) or out (Hide) over fadeDuration seconds of game time.
    public class CanvasGroupFader : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private float fadeDuration = 0.3f;

        private int fadeId;

        /// <summary>
        /// Falls back to the CanvasGroup on this object when none is assigned; SetAlpha then does
        /// nothing if neither exists.
        /// </summary>
        private CanvasGroup group
        {
            get
            {
                if (canvasGroup == null)
                    canvasGroup = GetComponent<CanvasGroup>();
                return canvasGroup;
            }
        }

        public Task Show()
        {
            return Show(CancellationToken.None);
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            gameObject.SetActive(true);
            await Fade(1f, cancellationToken);
        }

        public async Task Hide(bool animate)
        {
            if (animate)
            {
                await Fade(0f, CancellationToken.None);
            }
            else
            {
                fadeId++;
                SetAlpha(0f);
            }
        }

        public void Skip()
        {
            fadeId++;
            SetAlpha(1f);
        }

        private async Task Fade(float target, CancellationToken cancellationToken)
        {
            int id = ++fadeId;
            // Without a group the fade starts from the opposite end, for example 0 when fading to
            // 1.
            float start = group != null ? group.alpha : 1f - target;
            float t = 0f;

            while (t < fadeDuration)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A newer fade, Skip or instant Hide takes over.
                if (id != fadeId)
                    return;

                SetAlpha(Mathf.Lerp(start, target, t / fadeDuration));
                await Await.NextUpdate();
                // Time advances after each frame, so with fadeDuration 0.3 the first step sets
                // alpha at t 0, and the loop ends once the summed deltaTime reaches 0.3.
                t += Time.deltaTime;
            }

            cancellationToken.ThrowIfCancellationRequested();
            if (id == fadeId)
                SetAlpha(target);
        }

        private void SetAlpha(float alpha)
        {
            if (group != null)
                group.alpha = alpha;
        }
    }
}
