using System;
using BeastBreaker.Resources;
using UnityEngine;

namespace Galnefen.GameDesign.Resources
{
    // A number label bound to a Resource. The label follows every change at once (no count-up
    // animation headless), so it is never animating; each change is reported as one finished tick.
    public class ResourceLabelView : MonoBehaviour
    {
        public event Action<float> onValueTick;

        public Resource resource { get; private set; }
        public bool isAnimating => false;

        public void SetResource(Resource resource)
        {
            if (this.resource != null)
                this.resource.onChangeAmount -= OnChangeAmount;

            this.resource = resource;

            if (resource != null)
                resource.onChangeAmount += OnChangeAmount;
        }

        public void SkipAnimation()
        {
        }

        private void OnChangeAmount(ResourceChangeRecord record)
        {
            onValueTick?.Invoke(1f);
        }
    }
}
