using UnityEngine;

namespace BeastBreaker.Resources
{
    // Shows a Resource's amount. The view keeps the bound Resource, so it always shows the current
    // amount; nothing is drawn headless.
    public class ResourceView : MonoBehaviour
    {
        public Resource resource { get; private set; }

        // Passing null clears the view.
        public void SetResource(Resource resource)
        {
            this.resource = resource;
        }

        public void ClearResource()
        {
            resource = null;
        }
    }
}
