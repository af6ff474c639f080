/*
 * A two-step toggle tool: Execute stores a health value from a popup, then each click not over UI
 * sets that health on every beast part under the cursor.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class SetBeastTileHealth : DebugTool
    {
        /// <summary>
        /// Stays null until a value is entered, so clicks do nothing before then; once set, the
        /// value is reused for every later click.
        /// </summary>
        int? health;

        public override string name { get => "Set Beast Tile Health" ; }
        public override bool isToggle { get => true; }

        public SetBeastTileHealth(DebugToolViewController viewController) : base(viewController){}

        public override void Update() 
        {
            if (health != null && IsClicked() && !IsMouseOverUI())
            {
                var hits = UnityEngine.Physics2D.OverlapPointAll(cursorPosition);
                foreach (var hit in hits)
                {
                    var part = hit.GetComponent<Beasts.Parts.BeastPart>();
                    if (part != null)
                    {
                        // Each part hit gets its own FireAndForget call, so overlapping parts are
                        // all set.
                        Galnefen.AsyncUtils.FireAndForget(()=> part.entity.health.SetAmount(health.Value));
                    }
                }
            }
        }

        public override void Execute() 
        {
            viewController.ShowValuePopup(1).Then(value => 
            {
                return health = value;
            });
        }
    }
}
