/*
 * Hides this object while the serialized projectile moves and shows it again when the move ends.
 */
using UnityEngine;

namespace BeastBreaker.Battle
{
    public class ProjectileHighlight : MonoBehaviour
    {
        [SerializeField] private Projectile projectile;

        private void Awake()
        {
            projectile.onStartMove += OnProjectileStartMove;
            projectile.onEndMove += OnProjectileEndMove;
        }

        private void OnDestroy()
        {
            projectile.onStartMove -= OnProjectileStartMove;
            projectile.onEndMove -= OnProjectileEndMove;
        }

        private void OnProjectileStartMove(Projectile projectile)
        {
            // Handlers are removed only in OnDestroy, so this object still receives the end-move
            // event while it is inactive.
            gameObject.SetActive(false);
        }

        private void OnProjectileEndMove(Projectile projectile, MovePath movePath)
        {
            gameObject.SetActive(true);
        }
    }
}
