/*
 * Tile behaviour: Awake caches the tile's collider, shaders and TileData, and the tile shows or
 * hides its inner mesh and every mortar together, raising onShow or onHide. Render order is kept
 * on the inner tile as orderInLayer × 10. Mortars keep their offsets from it, and the health
 * canvas sits at +9. The class also swaps and restores the inner material, passes glow and flash
 * on to the shaders, lists overlapping entities and returns a cached center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Rendering;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.Tiles
{
	[DisallowMultipleComponent, RequireComponent(typeof(TileShape))]
	[SelectionBase]
	public class Tile : MonoBehaviour
	{
		[RequireReference]
		public MeshGenerator innerTile;
		public List<MeshGenerator> interiorMortars = new();
		public List<MeshGenerator> exteriorMortars = new();

		public Action onHide;
		public Action onShow;

		[SerializeField]
		private int _orderInLayer;

		private Material baseMaterial;
		private Vector2? centerCached;
		public bool hasInteriorMortar => interiorMortars.Count > 0;
		public bool hasExteriorMortar => exteriorMortars.Count > 0;

		public int orderInLayer
		{
			// Integer division drops the sub-slot offset, e.g. a stored 57 reads as 5.
			get => innerTile.renderOrder.orderInLayer / 10;
			set
			{
				int oldOrder = innerTile.renderOrder.orderInLayer;
				this._orderInLayer = value;
				this.innerTile.renderOrder.orderInLayer = value * 10;

				foreach (MeshGenerator mortar in interiorMortars)
				{
					// The old inner order must be read before it is overwritten; e.g. with inner
					// 20 and mortar 21, a new value of 3 gives inner 30 and mortar 31.
					int offset = mortar.renderOrder.orderInLayer - oldOrder;
					mortar.renderOrder.orderInLayer = value * 10 + offset;
				}

				foreach (MeshGenerator mortar in exteriorMortars)
				{
					int offset = mortar.renderOrder.orderInLayer - oldOrder;
					mortar.renderOrder.orderInLayer = value * 10 + offset;
				}

				// +9 places the health canvas at the top of this tile's 10-slot band.
				int healthCanvasOrder = (value * 10) + 9;
				var healthCanvas = this.healthDisplay;
				if (healthCanvas != null && healthCanvas.orderInLayer != healthCanvasOrder)
				{
					healthCanvas.orderInLayer = healthCanvasOrder;
				}
			}
		}


		public TileData data { get; private set; }
		public Collider2D collider { get; private set; }
		public BeastShaders shaders { get; private set; }

		/// <summary>
		/// Searched on every access, not cached.
		/// </summary>
		public BeastHealthDisplay healthDisplay => gameObject.GetComponentInChildren<BeastHealthDisplay>();


		private void Awake()
		{
			this.collider = GetComponent<Collider2D>();
			this.shaders = GetComponent<BeastShaders>();
			this.data = GetComponent<TileData>();
			
			if(this.collider == null)
				Debug.LogError("Tile does not have collider!");
		}

		private void OnValidate()
		{
			if(Application.isPlaying) return;

			if (innerTile == null) return; // Innertile probably null because it's in prefab editor, in which it won't exist
			// In edit mode this reapplies the serialized order so the mortars and the health
			// canvas follow inspector edits.
			this.orderInLayer = this._orderInLayer;
		}


		public void Glow(Color glowColor, float transitionDuration = 0f, float startAlpha = 0f, float endAlpha = 1f)
		{
			if (shaders == null)
			{
				Debug.LogWarning($"Trying to make tile glow, but it has no BeastShaders component");
				return;
			}

			shaders.Glow(glowColor, transitionDuration, startAlpha, endAlpha);
		}


		public void Flash(Color flashColor, float fadeTime)
		{
			if (shaders == null)
			{
				Debug.LogWarning($"Trying to flash tile, but it has no BeastShaders component");
				return;
			}

			shaders.Flash(flashColor, fadeTime);
		}


		public void OverrideMaterial(Material material)
		{
			// Only the first override saves the original shared material, so after several
			// overrides ResetMaterial still restores the original.
			if (baseMaterial == null)
			{
				baseMaterial = innerTile.meshRenderer.sharedMaterial;
			}

			innerTile.meshRenderer.material = material;
		}

		public void ResetMaterial()
		{
			if (baseMaterial == null)
			{
				// Without a previous override there is nothing to restore.
				return;
			}

			innerTile.meshRenderer.material = baseMaterial;
		}


		public void DisableCollision()
		{
			this.collider.enabled = false;
		}

		public void EnableCollision()
		{
			this.collider.enabled = true;
		}


		public void Hide()
		{
			innerTile.gameObject.SetActive(false);
			foreach (MeshGenerator mortar in interiorMortars)
			{
				mortar.gameObject.SetActive(false);
			}
			foreach (MeshGenerator mortar in exteriorMortars)
			{
				mortar.gameObject.SetActive(false);
			}
			onHide?.Invoke();
		}

		public void Show()
		{
			innerTile.gameObject.SetActive(true);
			foreach (MeshGenerator mortar in interiorMortars)
			{
				mortar.gameObject.SetActive(true);
			}
			foreach (MeshGenerator mortar in exteriorMortars)
			{
				mortar.gameObject.SetActive(true);
			}
			onShow?.Invoke();
			if (shaders != null)
			{
				shaders.ClearFlash();
			}
		}

		public List<Entity> GetEntityOverlaps(LayerMask layerMask, EntityTeam excludeTeam)
		{
			if (!gameObject.activeInHierarchy)
			{
				// This only warns and then runs the query anyway.
				Debug.LogWarning($"Trying to get collider overlaps from {name}, but this gameobject is inactive", this);
			}
			List<Entity> entities = new();
			ContactFilter2D filter = new ContactFilter2D();
			filter.SetLayerMask(layerMask);
			filter.useLayerMask = true;
			// Fixed buffer: any overlaps beyond 32 are not returned.
			Collider2D[] colliders = new Collider2D[32];
			int count = Physics2D.OverlapCollider(collider, filter, colliders);
			for (int i = 0; i < count; i++)
			{
				Entity entity = colliders[i].gameObject.GetComponent<Entity>();
				if (entity == null || entity.team == excludeTeam) continue;

				bool skip = false;
				// An entity linked to one already kept is skipped, so the first one found from
				// each linked group wins.
				foreach (Entity linked in entities)
				{
					if (Entity.IsLinked(entity, linked))
					{
						skip = true;
						break;
					}
				}
				if (skip) continue;
				entities.Add(entity);
			}

			return entities;
		}


		public Vector2 GetCenter()
		{
			// The center is cached in the inner tile's local space on the first call, so it
			// follows movement but not outline changes made after that call.
			if (centerCached == null) centerCached = innerTile.outline.GetCenter();

			return innerTile.transform.TransformPoint(centerCached.Value);
		}
	}
}
