// Stand-in for the Galnefen framework's GameObject extensions (framework not available here): layer and sorting-layer
// setters that reach the whole hierarchy below the object (inactive children too).
using UnityEngine;

namespace Galnefen
{
    public static class GameObjectExtensions
    {
        public static void SetLayerRecursive(this GameObject gameObject, int layer)
        {
            foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }

        public static void SetSortingLayer(this GameObject gameObject, string sortingLayerName)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingLayerName = sortingLayerName;
            }
        }
    }
}
