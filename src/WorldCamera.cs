using UnityEngine;

namespace BeastBreaker
{
    // The camera that looks at the arena. position moves the rig in x/y (z is kept); screen and
    // world points convert through the camera.
    public class WorldCamera : VoSingleton<WorldCamera>
    {
        public Camera camera;
        public CameraShaker shaker;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public Vector3 GetWorldPos(Vector2 screenPos)
        {
            Vector3 world = camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
            world.z = 0f;
            return world;
        }

        public Vector2 GetScreenPos(Vector3 worldPos)
        {
            return camera.WorldToScreenPoint(worldPos);
        }
    }

    // Shakes the camera. Display only: a shake changes nothing the fight reads, and nothing is
    // drawn here, so a shake request has no effect.
    public class CameraShaker : MonoBehaviour
    {
        public void Shake(ShakeDefinition shake, float magnitude = 1f)
        {
        }
    }
}
