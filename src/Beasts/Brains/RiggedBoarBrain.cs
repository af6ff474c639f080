/*
 * Picks the boar's attack from the avatar's arena area and passes it to the animator with a
 * turned-around flag for east and south positions. With trailerBrain set, every turn plays a fixed
 * trailer attack.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Animation;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using BeastBreaker.Visual;
using Object = UnityEngine.Object;

namespace BeastBreaker.Beasts.Brains
{
	public class RiggedBoarBrain : BeastBrain
	{
		public bool trailerBrain;
		
		private bool turnedAround;

		public override async Task PlanTurn()
		{
			if (trailerBrain)
			{
				plan = "Trailer Attack";
				return;
			}
			
			// In trailer mode the early return skips this line, so the flag keeps its previous
			// value.
			turnedAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle);
			
			// Center is checked first, so it wins wherever it overlaps the triangles.
			if(IsAvatarInArea(ArenaArea.CenterOfArena))
				plan = "Impale Center";
			
			else if(IsAvatarInArea(ArenaArea.WestTriangle) || IsAvatarInArea(ArenaArea.EastTriangle))
				plan = "Swipe Side";
			
			else
				plan = "Lunge Top";
		}

		public override async Task SetupTurn()
		{
			beast.animator.SetTrigger(plan);
			beast.animator.SetBool("Turned Around", turnedAround);
		}

		public override async Task ResolveTurn()
		{
		}
	}
}
