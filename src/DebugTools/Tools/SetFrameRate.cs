/*
 * Writes the entered number to Application.targetFrameRate, which Unity uses as the frame rate it
 * aims for.
 */
using UnityEngine;

namespace BeastBreaker.DebugTools.Tools
{
    public class SetFrameRate : DebugTool
    {
        public override string name { get => "Set Frame Rate" ; }
        public override bool isToggle { get => false; }

        public SetFrameRate(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            viewController.ShowValuePopup().Then(rate => 
            {
                Application.targetFrameRate = rate;
                return rate;
            });
        }
    }
}
