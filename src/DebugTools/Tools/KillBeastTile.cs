/*
 * A toggle tool: while it is active, each click not over UI kills every beast part under the
 * cursor, then ends the avatar's turn if that leaves the beast dead.
 */
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.DebugTools.Tools
{
    public class KillBeastTile : DebugTool
    {
        public override string name { get => "Kill Beast Tile" ; }
        public override bool isToggle { get => true; }

        public KillBeastTile(DebugToolViewController viewController) : base(viewController){}

        public override async void Update() 
        {
            // Records the beast of the last part hit; it stays null when the click hits no part,
            // so no turn is ended.
            Beasts.Beast beast = null;
            if (IsClicked() && !IsMouseOverUI())
            {
                var hits = UnityEngine.Physics2D.OverlapPointAll(cursorPosition);
                foreach (var hit in hits)
                {
                    var part = hit.GetComponent<BeastPart>();
                    if (part != null)
                    {
                        beast = part.beast;
                        // Each death is awaited before the next hit is handled.
                        await part.entity.Die(null, false);
                    }
                }

                // The turn ends only when the beast itself is no longer alive, not merely when a
                // part dies.
                if (beast != null && !beast.isAlive)
                {
                    await FightManager.I.avatar.weapon.EndTurn();
                }
            }
        }
    }
}
