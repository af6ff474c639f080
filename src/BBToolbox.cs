using Galnefen;
using UnityEngine;

namespace BeastBreaker
{
    // The game's services that live across scenes: input, the cursor and scene transitions.
    public class BBToolbox : GalnefenToolbox
    {
        public static BBToolbox I { get; private set; }

        public GalnefenInput input;
        public BBCursor cursor = new BBCursor();
        public SceneTransitioner sceneTransitioner = new SceneTransitioner();

        private void Awake()
        {
            I = this;
        }

        private void OnDestroy()
        {
            if (I == this)
            {
                I = null;
            }
        }
    }

    // The mouse cursor; it only remembers its look.
    public class BBCursor
    {
        public bool isAiming { get; private set; }

        public void SetAiming(bool isAiming)
        {
            this.isAiming = isAiming;
        }
    }
}
