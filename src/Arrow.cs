/*
 * Makes a Projectile queue its own destruction as soon as it finishes moving, by subscribing to
 * its onEndMove event in Awake; it also carries an icon sprite.
 */
using UnityEngine;

namespace BeastBreaker
{
	[RequireComponent(typeof(Projectile))]
	public class Arrow : MonoBehaviour
		{
        public Projectile projectile { get; private set; }

        public Sprite icon;

        private void Awake()
        {
            projectile = GetComponent<Projectile>();

            projectile.onEndMove += OnEndMove;
        }

        private void OnEndMove(Projectile projectile, MovePath path)
        {
            projectile.QueueDestruction(false);
        }
    }
}
