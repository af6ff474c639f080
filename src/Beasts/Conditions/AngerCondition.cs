/*
 * Gives a beast the anger condition, whose instant effect waits for the beast's stats to gain one
 * aggro; it starts and stops no events.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Conditions {
	public class AngerCondition : BeastCondition {
		public override BeastConditionType conditionType {
			get { return BeastConditionType.Anger; }
		}

		protected override void StartEvents() {
		}

		protected override void StopEvents() {
		}

		public override async Task ApplyInstantEffect() {
			Debug.Log("beep?");
			// Adds one aggro.
			await beast.stats.aggro.Gain(1);
		}
	}
}
