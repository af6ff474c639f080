namespace BeastBreaker.Resources
{
    // A Resource shown as a bar filled by amount out of max.
    public class ResourceBarView : ResourceView
    {
    }
}
