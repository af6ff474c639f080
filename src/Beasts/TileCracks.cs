/*
 * Places pooled crack objects where a damageable entity is hit and returns them all to the pool
 * when it dies. A hit with an impact record reuses a free crack or instantiates a new child, then
 * sizes it to cancel this object's scale.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Beasts
{
	public class TileCracks : MonoBehaviour
	{
		[SerializeField]
		private GameObject crackPrefab;
		private readonly Queue<GameObject> freeCracks = new();
		private readonly List<GameObject> usedCracks = new();

		private Entity entity;
		private Vector3 baseScale;


		private void Start()
		{
			entity = GetComponent<Entity>();
			entity.onDamaged += OnDamaged;
			entity.onDie += OnDie;

			if (crackPrefab == null)
			{
				Debug.LogWarning("Missing crack prefab!", gameObject);
				// The events are already subscribed at this point; OnDamaged ignores hits while
				// the prefab is missing.
				return;
			}

			baseScale = crackPrefab.transform.localScale;
		}

		private void OnDestroy()
		{
			entity.onDamaged -= OnDamaged;
			entity.onDie -= OnDie;
		}

		private async Task OnDie(DeathRecord record)
		{
			foreach (GameObject crack in usedCracks)
			{
				crack.SetActive(false);
				freeCracks.Enqueue(crack);
			}

			usedCracks.Clear();
		}

		private async Task OnDamaged(DamageRecord record)
		{
			if (record?.ImpactRecord == null || crackPrefab == null) return;

			// The crack is placed 50 units back along the impact normal; a pooled crack is moved
			// there on the next line.
			GameObject newCrack = freeCracks.Count > 0 ? freeCracks.Dequeue() : Instantiate(crackPrefab, record.ImpactRecord.pos - record.ImpactRecord.normalDir * 50, Quaternion.identity, transform);
			newCrack.transform.position = record.ImpactRecord.pos - record.ImpactRecord.normalDir * 50;

			Vector3 currentScale = transform.localScale;
			// Dividing by this object's local scale keeps the prefab's scale, e.g. a parent scale
			// of 2 gives 0.5; only this object's own scale is compensated.
			newCrack.transform.localScale = new Vector3(baseScale.x / currentScale.x, baseScale.y / currentScale.y, baseScale.z / currentScale.z);
			newCrack.SetActive(true);
			usedCracks.Add(newCrack);
		}
	}
}
