/*
 * Flips a per-instance flag on each use and sends it to FightManager; it starts true, so the first
 * use hides the zones.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class ToggleAttackZoneVisibility : DebugTool
    {
        public override string name { get => "Toggle Attack Zone Visibility" ; }
        public override bool isToggle { get => false; }

        bool zonesVisible = true;

        public ToggleAttackZoneVisibility(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            zonesVisible = !zonesVisible;
            FightManager.I.SetAttackVisibility(zonesVisible);
        }
    }
}
