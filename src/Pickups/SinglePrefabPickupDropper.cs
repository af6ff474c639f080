/*
 * Drops a random count of one prefab on death, with the count drawn from amount. Each is scattered
 * from this object's position using the configured angle and distance ranges.
 */
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Pickups
{
    public class SinglePrefabPickupDropper : PickupDropper
    {
        public GameObject prefab;
        public IntRange amount = new IntRange(1, 1);
        public FloatRange angleRandomize = new FloatRange(0, 360);
        public FloatRange scatterDistance = new FloatRange(100, 200);

        protected override void SpawnPickupsOnDeath()
        {
            SpawnPickups(prefab, transform.position, amount, angleRandomize, scatterDistance);
        }
    }
}
