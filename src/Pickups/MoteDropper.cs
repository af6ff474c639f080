/*
 * Drops one mote pickup per queued mote when its entity dies, unless dropping has been switched
 * off. Motes are queued with AddMoteDrop. On death, each one is looked up in the fight manager's
 * prefab table and scattered from the tile shape's center. Each is then marked as just spawned, so
 * it cannot be collected at once.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using System.Collections.Generic;
using UnityEngine;
using Galnefen;
using static VoApplication;

namespace BeastBreaker.Pickups
{
    public class MoteDropper : PickupDropper
    {
        private static readonly FloatRange angleRandomize = new(0, 360);
        private static readonly FloatRange scatterDistance = new(200, 1000);
        private bool shouldDropMotes;
        public float dropWeight = 1f;

        public List<Mote> motesToDrop { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            motesToDrop = new();
            shouldDropMotes = true;
        }

        public void AddMoteDrop(Mote mote)
        {
            motesToDrop.Add(mote);
        }

        public void PreventMotesFromDropping()
        {
            shouldDropMotes = false;
        }

        protected override void SpawnPickupsOnDeath()
        {
            // PreventMotesFromDropping clears this flag, which suppresses every queued mote. A
            // mote listed twice drops two pickups.
            if (shouldDropMotes)
            {
                var tiles = GetComponent<TileShape>();

                foreach (var moteToDrop in motesToDrop)
                {
                    var mote = SpawnPickup(
                        FightManager.I.motePrefabs[moteToDrop],
                        tiles.GetCenter(),
                        angleRandomize,
                        scatterDistance) as MotePickup;
                    mote.OnJustSpawned();
                }
            }
        }
    }
   
}
