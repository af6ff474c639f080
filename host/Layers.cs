using BeastBreaker;
using UnityEngine;

namespace Host
{
    // The project's layer settings (GameLayer gives their indices) and the settings the editor would hold.
    public static class Layers
    {
        public const int PickupRadius = 16;
        public const int Pickup = 18;

        public static void Setup()
        {
            foreach (GameLayer layer in System.Enum.GetValues(typeof(GameLayer)))
            {
                LayerMask.SetLayerName((int)layer, layer.ToString());
            }
            LayerMask.SetLayerName(PickupRadius, "PickupRadius");
            LayerMask.SetLayerName(Pickup, "Pickup");
        }
    }
}
