/*
 * Always plans a back kick and, during setup, fires the matching animator trigger; resolving does
 * nothing.
 */
using System.Threading.Tasks;
using UnityEngine;
using BeastBreaker.Visual;

namespace BeastBreaker.Beasts.Brains
{
	public class RiggedFrogBrain : BeastBrain
	{
		public override async Task PlanTurn()
		{
			plan = "Back Kick";
		}
		
		public override async Task SetupTurn()
		{
			if(plan == "Back Kick")
			{
				beast.animator.SetTrigger("Play Back Kick Animation");
			}
		}

		public override async Task ResolveTurn()
		{

		}
	}
}
