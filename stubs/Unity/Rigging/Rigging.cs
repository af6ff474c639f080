// Stand-in for the constraints the game uses under UnityEngine.Animations.Rigging (engine not available here): keeps
// the values set on them; the pose they produce comes from animation data the host supplies.
using System;

namespace UnityEngine.Animations.Rigging
{
    [Serializable]
    public struct FlipConstraintData
    {
        public bool flipHorizontally;
        public bool flipVertically;
    }

    public class FlipConstraint : MonoBehaviour
    {
        public FlipConstraintData data;
    }
}
