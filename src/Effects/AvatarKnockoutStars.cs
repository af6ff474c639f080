/*
 * Shows a ring of stars orbiting the avatar while it is knocked out. Awake spreads the stars
 * evenly around a circle, hides the object and subscribes to the avatar entity's death and
 * resurrection events, which switch the object on and off. Update runs only while the object is
 * active, and advances each star's angle and places the star on an ellipse.
 */
using BeastBreaker.Records;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Effects
{
    public class AvatarKnockoutStars : MonoBehaviour
    {
        [SerializeField] private BeastBreaker.Player.Avatar avatar;
        [SerializeField] private Transform[] stars;
        [SerializeField] private float speed = 360;
        [SerializeField] private float radius = 5;
        [SerializeField] private float yScale = 0.5f;

        private float[] angles;

        private void Awake()
        {
            // Each star keeps its own angle; with four stars they start at 0, 90, 180 and 270
            // degrees.
            angles = new float[stars.Length];
            for (int i = 0; i < angles.Length; i++)
            {
                angles[i] = i * (360f / angles.Length);
            }

            // Starts hidden so no stars show until the avatar dies; the event subscriptions below
            // still reach this object while it is inactive.
            gameObject.SetActive(false);

            avatar.entity.onDie += OnDied;
            avatar.entity.onResurrect += OnResurrect;
        }

        private void OnDestroy()
        {
            avatar.entity.onDie -= OnDied;
            avatar.entity.onResurrect -= OnResurrect;
        }

        private async Task OnDied(DeathRecord record)
        {
            gameObject.SetActive(true);
        }

        private async Task OnResurrect()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            for (var i = 0; i < stars.Length; i++)
            {
                // Speed is in degrees per second, and Repeat wraps the result into 0 to 360, so
                // 350 plus 20 becomes 10.
                angles[i] = Mathf.Repeat(angles[i] + Time.deltaTime * speed, 360);

                // Sin drives x and Cos drives y, so angle 0 is straight up. yScale squashes the
                // vertical axis into an ellipse: radius 5 with yScale 0.5 gives an orbit 10 wide
                // and 5 tall.
                stars[i].localPosition =
                    new Vector2(
                        Mathf.Sin(angles[i] * Mathf.Deg2Rad) * radius,
                        Mathf.Cos(angles[i] * Mathf.Deg2Rad) * radius * yScale);
            }
        }
    }
}
