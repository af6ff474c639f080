/*
 * Declares a brain with a bullet spawn transform and a bullet speed defaulting to 5, and overrides
 * the turn, setup, resolve and custom-event hooks with empty bodies.
 */
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;

namespace BeastBreaker.Beasts.Brains
{
    public class GunTurtleBrain : BeastBrain
    {
		public Transform singleBulletSpawn;
        public int bulletSpeed = 5;

        protected override void OnStartTurn()
        {

        }

        protected override void OnEndTurn()
        {

        }

        protected override void OnPreSetup()
        {

        }

        protected override void OnPostSetup()
        {

        }

        protected override void OnPreResolve()
        {

        }

        protected override void OnPostResolve()
        {

        }

        protected override void OnCustomEvent(string eventName)
        {

        }
    }
}
