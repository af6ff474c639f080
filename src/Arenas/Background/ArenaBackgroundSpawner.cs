/*
 * On Awake, picks one background reference at random, loads it in the Arena group and instantiates
 * it as a child using its local transform.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen;

namespace BeastBreaker.Arenas.Background {
	public class ArenaBackgroundSpawner : MonoBehaviour {
		public AssetReferenceGameObject[] backgrounds;
		async void Awake() {
			var prefab = await BBAssetManager.I.Load<GameObject>(backgrounds.PickRandomFromArray(), BBAssetGroup.Arena, "arena background");
			Instantiate(prefab, transform, false);
		}
	}
}
