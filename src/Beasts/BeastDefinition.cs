/*
 * Asset, created from the editor menu, that pairs a beast's default prefab with its display name.
 */
using UnityEngine;

namespace BeastBreaker.Beasts
{
	[CreateAssetMenu(fileName = "NewBeast", menuName = "Beast Breaker/Beast Definition", order = -20)]
	public class BeastDefinition : ScriptableObject
	{
		public Beast defaultPrefab;
		public string displayName = "Beast";
	}
}
