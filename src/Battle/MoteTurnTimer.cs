/*
 * Counts down player turns for an object and removes it when the count runs out. It subscribes to
 * FightManager's onPlayerTurnStart in Awake and unsubscribes in OnDestroy. With one turn left it
 * starts a looping flash and shows an outer ring. At zero the ring is detached to finish its
 * particles, and the object is destroyed.
 */
using System.Threading.Tasks;
using BeastBreaker;
using DG.Tweening;
using UnityEngine;
using Galnefen.Attributes;

namespace Battle
{
    public class MoteTurnTimer : MonoBehaviour
    {
        [SerializeField]
        private int turnsBeforeDestroy = 3;
        [SerializeField]
        private GameObject outerRing;

        [SerializeField, Cached, Header("Flash")]
        private SpriteRenderer sprite;
        [SerializeField]
        private float flashDuration = 0.2f;
        [SerializeField]
        private float delayBetweenFlash = 1f;
        [SerializeField]
        private Ease flashEase;

        private int turnsLeft;

        private void Awake()
        {
            turnsLeft = turnsBeforeDestroy;

            VoSingleton<FightManager>.I.onPlayerTurnStart += OnTurn;
        }

        private void OnDestroy()
        {
            if (VoSingleton<FightManager>.I != null)
                VoSingleton<FightManager>.I.onPlayerTurnStart -= OnTurn;
        }

        private async Task OnTurn()
        {
            turnsLeft--;

            // With the default of 3, the first turn leaves 2 and nothing happens, the second
            // leaves 1 and the flash starts, and the third reaches 0 and destroys the object.
            if (turnsLeft == 0)
            {
                // Unparenting lets the ring outlive this object; it plays once more without
                // looping and is destroyed after its duration.
                outerRing.transform.SetParent(null);
                var particles = outerRing.GetComponent<ParticleSystem>();
                particles.Stop();
                var mainModule = particles.main;
                mainModule.loop = false;
                particles.Play();
                Destroy(outerRing, mainModule.duration);

                Destroy(gameObject);
            }
            else if (turnsLeft == 1)
            {
                Sequence seq = DOTween.Sequence();
                seq.Append(sprite.DOColor(Color.white, flashDuration).From().SetEase(flashEase));
                // The padding makes each loop span delayBetweenFlash plus one second, whatever
                // flashDuration is.
                seq.AppendInterval(delayBetweenFlash + (1f - flashDuration));
                // Linking ties the endless sequence to this GameObject, so it is killed when the
                // object is destroyed.
                seq.SetLink(this.gameObject);
                seq.SetLoops(-1);
                seq.Play();

                outerRing.SetActive(true);
            }
        }
    }
}
