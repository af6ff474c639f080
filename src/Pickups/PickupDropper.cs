/*
 * Base for components that spawn pickups when the entity on the same object dies. Awake subscribes
 * to the entity's death event, which calls the subclass's SpawnPickupsOnDeath. The static helpers
 * instantiate a prefab at an origin with a random rotation. They then send it tweening to a random
 * point at a scattered distance.
 */
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Pickups
{
    public abstract class PickupDropper : MonoBehaviour
    {
        private Entity entity;

        /// <summary>
        /// Subclasses that override Awake must call base, or the death subscription is never made.
        /// </summary>
        protected virtual void Awake()
        {
            entity = GetComponent<Entity>();
            entity.onDie += OnEntityDie;
        }

        private void OnDestroy()
        {
            entity.onDie -= OnEntityDie;
        }

        protected abstract void SpawnPickupsOnDeath();

        private void OnEntityDie(DeathRecord deathRecord)
        {
            SpawnPickupsOnDeath();
        }

        public static Pickup SpawnPickup(GameObject prefab, Vector2 originPos, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            if (prefab == null)
            {
                throw new System.Exception("PickupDropper cannot spawn null prefab");
            }

            // Normalizing gives a random unit direction and scatterDistance gives the length; 150
            // along (0.6, 0.8) gives an offset of (90, 120).
            var direction = UnityEngine.Random.insideUnitCircle.normalized;
            var destPosition = originPos + direction * scatterDistance.Range();
            var angle = angleRandomize.Range();

            var pickup = Instantiate(prefab, originPos, Quaternion.Euler(0, 0, angle)).GetComponent<Pickup>();
            pickup.MoveTo(destPosition);

            return pickup;
        }

        public static void SpawnPickups(GameObject prefab, Vector2 originPos, IntRange amount, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            // Adds one to max because the integer Random.Range excludes its upper bound, so a
            // range of 1 to 3 yields 1, 2 or 3.
            SpawnPickups(prefab, originPos, UnityEngine.Random.Range(amount.min, amount.max + 1), angleRandomize, scatterDistance);
        }

        public static void SpawnPickups(GameObject prefab, Vector2 originPos, int amount, FloatRange angleRandomize, FloatRange scatterDistance)
        {
            if (prefab == null)
            {
                throw new System.Exception("PickupDropper cannot spawn null prefab");
            }

            for (int i = 0; i < amount; i++)
            {
                SpawnPickup(prefab, originPos, angleRandomize, scatterDistance);
            }
        }
    }
}
