using System;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker
{
    // A pooled particle effect: Play starts its particle systems and calls onFinish once the longest of them has run
    // its duration.
    public class ParticleEffect : MonoBehaviour
    {
        public Action onFinish;

        public async void Play()
        {
            float duration = 0f;
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.Play();
                duration = Mathf.Max(duration, system.main.duration);
            }
            await Await.Seconds(duration);
            onFinish?.Invoke();
        }

        public void StopEmitting()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.Stop();
            }
        }
    }
}
