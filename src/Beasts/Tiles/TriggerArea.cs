using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    // A marked region of a beast that a brain can refer to. The brains that hold these never read
    // them, so it carries no data.
    public class TriggerArea : MonoBehaviour
    {
    }
}
