/*
 * Stores two 2D positions for placing the avatar; ambushPoint still loads data saved under its old
 * name "point".
 */
using UnityEngine.Serialization;
using UnityEngine;

namespace BeastBreaker.Beasts
{
    public class AvatarSpawnPoints : MonoBehaviour
    {
        [FormerlySerializedAs("point")] public Vector2 ambushPoint;
        public Vector2 unawarePoint;
    }
}
