namespace BeastBreaker.Resources
{
    // One change of a Resource, handed to its callbacks. changeAmount is signed (negative for a
    // loss). Handlers may overwrite changeAmount and resultAmount; the follow-up callbacks of the
    // same change then go by the edited values.
    public class ResourceChangeRecord
    {
        public Resource resource { get; private set; }
        public int startAmount { get; private set; }
        public int changeAmount { get; set; }
        public int resultAmount { get; set; }
        public bool animate { get; private set; }
        public bool didBecomeZero => startAmount > 0 && resultAmount <= 0;

        public ResourceChangeRecord(Resource resource, int startAmount, int resultAmount, bool animate)
        {
            this.resource = resource;
            this.startAmount = startAmount;
            this.resultAmount = resultAmount;
            this.changeAmount = resultAmount - startAmount;
            this.animate = animate;
        }
    }
}
