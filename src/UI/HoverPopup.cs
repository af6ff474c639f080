using UnityEngine;

namespace BeastBreaker.UI
{
    // A popup that follows an attach point and is summoned (shown) or dismissed (hidden).
    public class HoverPopup : MonoBehaviour
    {
        public Transform attachPoint { get; private set; }
        public bool isSummoned { get; private set; }

        public void AttachTo(Transform attachPoint)
        {
            this.attachPoint = attachPoint;
            transform.position = attachPoint.position;
        }

        public void Summon()
        {
            isSummoned = true;
            gameObject.SetActive(true);
        }

        public void Dismiss()
        {
            isSummoned = false;
            gameObject.SetActive(false);
        }
    }
}
