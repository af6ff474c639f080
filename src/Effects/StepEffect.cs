/*
 * Fades a step sprite's alpha out over fadeTime seconds, then destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;
using Galnefen;

namespace BeastBreaker.Effects
{
    public class StepEffect : MonoBehaviour
    {
        public SpriteRenderer stepSprite;
        public float fadeTime = 1.0f;

        void Start ()
        {
            StartCoroutine(DieCo());
        }

        IEnumerator DieCo ()
        {
            Vector3 startScale = stepSprite.transform.localScale;

            float timer = 0;

            // A fadeTime of zero or less skips the loop, so the object is destroyed at once.
            while (timer < fadeTime)
            {
                timer += Time.deltaTime;

                float amount = Mathf.Clamp01(timer / fadeTime);
                // Alpha is SmoothIn of the remaining fraction scaled by 0.3, e.g. with fadeTime 1
                // and 0.5 s elapsed it is SmoothIn(0.5) * 0.3.
                stepSprite.color = VoHelp.HardAlpha(stepSprite.color, VoHelp.SmoothIn(1.0f - amount) * 0.3f);


                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
