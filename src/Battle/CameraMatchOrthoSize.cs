/*
 * Copies a target camera's orthographic size onto this object's camera every LateUpdate; Init must
 * be called first to supply both cameras.
 */
using UnityEngine;

namespace Battle
{
    public class CameraMatchOrthoSize : MonoBehaviour
    {
        private Camera camera;

        private Camera target;

        public void Init(Camera target)
        {
            camera = GetComponent<Camera>();
            this.target = target;
        }

        private void LateUpdate()
        {
            camera.orthographicSize = target.orthographicSize;
        }
    }
}
