/*
 * Spawns one pooled CompanionView per avatar companion and shows the header only when there is at
 * least one companion.
 */
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.Companions
{
	public class CompanionsView : MonoBehaviour
	{
		[SerializeField] private GameObject header;
		[SerializeField] private PrefabPool companionPool;
		
		public void Init(Avatar avatar)
		{
			header.SetActive(avatar.companions.Count > 0);

			foreach(BattleCompanion c in avatar.companions)
				companionPool.Spawn<CompanionView>().Init(c);
		}
	}
}
