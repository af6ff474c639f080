/*
 * Base class for collectibles. PickUp checks CanPickup, switches off the collider and radius view
 * so the item is not collected again, and hands off to the subclass's OnPickup, which typically
 * queues SuckTowards. SuckTowards eases the item toward a target each frame until it is within one
 * grid step. It then plays the pickup sound, runs OnSuckedUp and destroys the object.
 */
using BeastBreaker.Battle;
using DG.Tweening;
using FMODUnity;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Galnefen;
using static VoApplication;

namespace BeastBreaker.Pickups
{
    public abstract class Pickup : MonoBehaviour
    {
        [Tooltip("The snap-in speed of the pickup item, randomized at start")]
        public float suckSnap = 20;

        public FloatRange moveDuration;

        [EventRef]
        public string pickupSound;

        protected abstract Task OnPickup(Entity entity);

        public async Task PickUp(Entity entity)
        {
            if (!CanPickup()) return;

            GetComponent<Collider2D>().enabled = false;
            var pickupRadiusView = GetComponentInChildren<PickupRadiusView>();
            if (pickupRadiusView != null)
            {
                pickupRadiusView.gameObject.SetActive(false);
            }

            await OnPickup(entity);
        }

        /// <summary>
        /// Declared async void, so callers cannot await the tween; each call draws a new duration
        /// from moveDuration.
        /// </summary>
        public async void MoveTo(Vector2 position)
        {
            await transform.DOMove(position, moveDuration.Range()).SetEase(Ease.OutQuart).AsyncWaitForCompletion();
        }

        protected async Task SuckTowards(Transform target)
        {
            // Each pickup gets a random speed between 0.8 and 1.5 times suckSnap, for example 16
            // to 30 at the default of 20.
            var speed = suckSnap * UnityEngine.Random.Range(0.8f, 1.5f);
            // Lerp covers a deltaTime times speed fraction of the remaining gap each frame, so the
            // item slows as it nears. The loop also stops if the object is destroyed.
            while (this != null && (transform.position - target.position).magnitude > GameSettings.I.stepSize)
            {
                transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * speed);
                await Await.NextUpdate();
            }
            if (this == null) return;
            SoundController.I.PlayOneShot(pickupSound);
            await OnSuckedUp();
            Destroy(gameObject);
        }

        protected virtual async Task OnSuckedUp()
        {
            await Await.NextUpdate();
        }

        protected virtual bool CanPickup()
        {
            return true;
        }

    }
   
}
