/*
 * At start, decides how many motes a beast drops and of which types, then shares them among its
 * MoteDropper children by weight. Drops are turned off when the identity forbids them, when the
 * weights sum to zero, or when no mote types are available. The motes are listed by cycling
 * through the types, shuffled, and then handed out to the droppers in consecutive runs.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using UnityEngine;
using Mote = BeastBreaker.Data.Mote;

namespace BeastBreaker.Beasts
{
	[RequireComponent(typeof(Beast))]
	public class BeastMotePool : MonoBehaviour
	{
		Beast beast;

		void Awake() => beast = GetComponent<Beast>();

		void Start()
		{
			// Don't allow drops?
			if (!beast.identity.dropsMotes)
			{
				DisableAllMoteDroppers();
				return;
			}

			var effectiveBeastLevel = (int)beast.stats.level;
			if (GlobalGameData.I.avatarData.isNewGamePlus)
			{
				// In New Game Plus the beast counts as ten levels lower for the drop amount.
				effectiveBeastLevel -= 10;
			}
			var moteDropAmount = FightManager.I.moteData.GetMoteDropAmount(effectiveBeastLevel, GlobalGameData.I.avatarData.isNewGamePlus);

			var moteDroppers = GetComponentsInChildren<Pickups.MoteDropper>();

			var totalMotes = 0;
			// With no droppers there is nothing to turn off, so the method only warns.
			if (moteDroppers.Length == 0)
			{
				Debug.LogWarning("No mote droppers defined on any of " + beast.name + "'s cores!");
				return;
			}
			
			var weightSums = moteDroppers.Sum(x => x.dropWeight);
			if (weightSums == 0)
			{
				Debug.LogWarning("Mote droppers on " + beast.name + " have weights that sum to 0!");
				DisableAllMoteDroppers();
				return;
			}
			
			foreach (var moteDropper in moteDroppers)
			{
				// Uses the same rounded formula as the hand-out loop, so the list holds exactly as
				// many motes as are assigned. For example, an amount of 10 with weights 1 and 4
				// gives 2 + 8.
				totalMotes += Mathf.RoundToInt(moteDropAmount * moteDropper.dropWeight / weightSums);
			}
			
			var moteTypes = FightManager.I.moteData.GetDroppedMoteTypes(FightManager.I.biome, beast.identity, GlobalGameData.I.avatarData.isNewGamePlus);
			if (moteTypes.Count == 0)
			{
				Debug.LogWarning("Beast " + beast.name + " does not drop any mote types!");
				DisableAllMoteDroppers();
				return;
			}
			
			var motes = new List<Mote>(); // a "contiguous" list of how many
			// Cycles through the types in turn; with types A and B and 5 motes the list is A, B,
			// A, B, A. The loop ends because the type list was checked to be non-empty.
			while (motes.Count < totalMotes)
			{
				foreach (var moteType in moteTypes)
				{
					if (motes.Count < totalMotes)
						motes.Add(moteType);
				}
			}
			
			// Randomize, just to be safe
			for (int i = 0; i < motes.Count; i++)
			{
				// Fisher–Yates shuffle: each slot swaps with a random slot from itself to the end.
				var rndIndex = Random.Range(i, motes.Count);
				var swap = motes[i];
				motes[i] = motes[rndIndex];
				motes[rndIndex] = swap;
			}
			
			Debug.Log("MOTES > Beast mote counts: " + string.Join(", ", moteTypes.Select(mote => $"{motes.Count(x => x == mote)}x {mote}")));

			// Divide motes' contiguous list among droppers
			var moteIndexCounter = 0;
			foreach (var moteDropper in moteDroppers)
			{
				// Each dropper takes its share as the next run of the shuffled list.
				var dropCount = Mathf.RoundToInt(moteDropAmount * moteDropper.dropWeight / weightSums);
				for (int i = 0; i < dropCount; i++)
				{
					moteDropper.AddMoteDrop(motes[moteIndexCounter]);
					moteIndexCounter++;
				}
			}
		}

		void DisableAllMoteDroppers()
		{
			var moteDroppers = GetComponentsInChildren<Pickups.MoteDropper>();
			foreach (var moteDropper in moteDroppers)
			{
				moteDropper.PreventMotesFromDropping();
			}
		}
	}
}
