/*
 * Shows a circle sized to the avatar's pickup radius. It grows from zero to the radius times the
 * step size, and rescales with a short tween whenever the radius modifiers change. When placed
 * under a projectile, it starts hidden and appears once that projectile finishes moving.
 */
#pragma warning disable CS4014

using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using static VoApplication;

namespace BeastBreaker.Pickups
{
    public class PickupRadiusView : MonoBehaviour
    {
        private Projectile projectile;

        private void Awake()
        {
            projectile = GetComponentInParent<Projectile>();

            if (projectile != null)
            {
                gameObject.SetActive(false);
                projectile.onEndMove += OnProjectileEndMove;
            }

            FightManager.I.avatar.pickupRadius.onModifiersChanged +=
                OnPickupRadiusModifiersChanged;

            // Starting at zero makes the first update grow the view in from nothing.
            transform.localScale = Vector3.zero;
            UpdatePickupRadiusView();
        }

        private void OnDestroy()
        {
            if (FightManager.I != null && FightManager.I.avatar != null)
            {
                FightManager.I.avatar.pickupRadius.onModifiersChanged -=
                    OnPickupRadiusModifiersChanged;
            }

            if (projectile != null)
            {
                projectile.onEndMove -= OnProjectileEndMove;
            }
        }

        private void OnPickupRadiusModifiersChanged()
        {
            UpdatePickupRadiusView();
        }

        private async Task OnProjectileEndMove(
            Projectile projectile,
            MovePath movePath)
        {
            gameObject.SetActive(true);
        }

        private void UpdatePickupRadiusView()
        {
            if (FightManager.I != null && FightManager.I.avatar != null)
            {
                // Stops any running scale tween so that rapid changes end on the latest size.
                transform.DOKill();
                // The scale is the radius in steps times the step size, the same value as the
                // collector's worldRadius; 3 steps of 100 units give 300.
                transform.DOScale(
                    Vector3.one *
                    FightManager.I.avatar.pickupRadius.Calculate(
                        FightManager.I.avatar.startingPickupRadius) *
                    GameSettings.I.stepSize, 0.2f);
            }
        }
    }
}
