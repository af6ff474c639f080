/*
 * One-shot debug action, not a toggle, that clears the selected expedition and then transitions to
 * the menus scene.
 */
using BeastBreaker.Data;
using BeastBreaker.DebugTools;

namespace BeastBreaker.Battle.DebugTools {
	public class ReturnHome : DebugTool {
		public override string name => "Return Home";
		public override bool isToggle => false;
		public ReturnHome(DebugToolViewController viewController) : base(viewController) {
		}
		public override void Execute() {
			GlobalGameData.I.selectedExpedition = null;
			BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Menus);
		}
	}
}
