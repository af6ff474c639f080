using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Conditions {
	public class AngerCondition : BeastCondition {
		public override BeastConditionType conditionType {
			// Uses the default value of the enum as its type.
			get { return default(BeastConditionType); }
		}

		protected override void StartEvents() {
		}

		protected override void StopEvents() {
		}

		public override async Task ApplyInstantEffect() {
			Debug.Log("beep?");
			// Adds one aggro without spending a mote.
			await beast.stats.aggro.Gain(1, spendMote: false);
		}
	}
}
