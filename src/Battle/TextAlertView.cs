/*
 * Plays a text alert that scales and fades by sampling two animation curves over animTime, then
 * hides itself. ShowAlert activates the object, starts the animation without awaiting it, and
 * returns after awaitTime, so callers may resume mid-animation. Each run bumps animId, and a run
 * that sees a newer id after a frame stops early, leaving the newer run to hide the object.
 */
using System.Collections;
using System.Threading.Tasks;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Battle
{
    public class TextAlertView : MonoBehaviour
    {
        public AnimationCurve sizeCurve;
        public AnimationCurve alphaCurve;
        [Range(0, 1.5f)] public float awaitTime = 0.1f;
        [Range(0.1f, 2.5f)] public float animTime = 0.1f;
        public float maxFontSize = 200;
        public TMP_Text textField;

        int animId;

        public async Task ShowAlert()
        {
            gameObject.SetActive(true);
            StartAnimateCoroutine();
            await Await.Seconds(awaitTime);
        }

        public async void StartAnimateCoroutine()
        {
            await StartCoroutine(AnimateCo());
        }

        IEnumerator AnimateCo()
        {
            animId++;
            int id = animId;

            float elapsed = 0;
            while (elapsed < animTime)
            {
				elapsed += Time.deltaTime;
                // Normalised to 0..1 for the curves; with animTime 0.5 and elapsed 0.25 the curves are
                // read at 0.5.
                float time = Mathf.Clamp01(elapsed / animTime);
                textField.fontSizeMax = maxFontSize * sizeCurve.Evaluate(time);
                textField.color = textField.color.HardAlpha(alphaCurve.Evaluate(time));
                yield return null;
                if(animId != id)
                    yield break;
            }

            // Reached only by a run that was not superseded by a newer one.
            gameObject.SetActive(false);
        }
    }
}
