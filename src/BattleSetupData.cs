/*
 * Holds the prefabs, data and settings one battle needs, as plain public fields with no behaviour:
 * scene and biome, avatar and weapon view, beast stats and appearance, arena, item and companion
 * prefabs, intro mode and tutorial.
 */
using System.Collections.Generic;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Shared.Tutorial;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker
{
	public class BattleSetupData
	{
		public SceneData sceneData;
		public BiomeData biome;
		public Avatar avatarPrefab;
		public WeaponViewController weaponViewController;
		public GameObject essencePrefab;
		public GameObject beastPrefab;
		public ICollection<GameObject> consumablePrefabs;
		public ICollection<GameObject> snailCharmPrefabs;
		public ICollection<GameObject> companionPrefabs;
		/// <summary>
		/// Maps each Mote to the prefab used for it.
		/// </summary>
		public Dictionary<Mote, GameObject> motePrefabs;
		public GameObject armorPrefab;
		public BeastStats stats;
		public BeastAppearanceData beastAppearance;
		public GameObject arenaPrefab;
		public IntroMode introMode;
		public TutorialController tutorialControllerPrefab;
	}
}
