using UnityEngine;

namespace BeastBreaker
{
    // Base of the components whose prefabs are loaded through Addressables.
    public class AddressableMonoBehaviour : MonoBehaviour
    {
    }
}
