/*
 * Sets FightManager.I.flee to the entered number; the menu lists this as rampage. The flee object
 * is captured when Execute runs.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class SetBeastRampage : DebugTool
    {
        public override string name { get => "Set Beast Rampage" ; }
        public override bool isToggle { get => false; }

        public SetBeastRampage(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            viewController.ShowValuePopup().Then(FightManager.I.flee.SetAmount);
        }
    }
}
