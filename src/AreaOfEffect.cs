/*
 * Finds the Entities that overlap this object's collider, keeps them in entities, and reports
 * changes through the onAddEntities and onRemoveEntities async callbacks. UpdateOverlap compares a
 * fresh physics query with the stored list and announces removals before additions. The area can
 * be shown as a preview with only the preview object visible, or as a constant effect. It can also
 * run as a one-shot through FlashAndDie, which shows the effects, runs one overlap pass, holds for
 * freezeTime and then destroys the GameObject after destroyDelay.
 */
using System.Threading.Tasks;
using Galnefen.Attributes;
using UnityEngine;
using System.Collections.Generic;
using Galnefen;
using UnityAsync;
using System;
using BeastBreaker.Records;
using BeastBreaker;

namespace BeastBreaker
{
    public class AreaOfEffect : MonoBehaviour
    {
        public ImpactRecord impact { get; set; }
        [Cached]
        public Collider2D collider;
        public GameObject preview;
        public GameObject effects;

        public bool isConstant { get; set; }

        public AsyncCallback<List<Entity>> onAddEntities = new AsyncCallback<List<Entity>>();
        public AsyncCallback<List<Entity>> onRemoveEntities = new AsyncCallback<List<Entity>>();
        public List<Entity> entities { get; private set; }

        public bool isOneShot = true;
        [ShowIfBool("isOneShot"), UnityEngine.Serialization.FormerlySerializedAs("flashTime")]
        public float freezeTime = 0.1f;
        [ShowIfBool("isOneShot")]
        public float destroyDelay = 0.1f;

        private bool isPreview = false;

        private void Awake()
        {
            // The list must exist before OnDisable or UpdateOverlap run, since both read it.
            entities = new List<Entity>();

            gameObject.SetActive(true);
            // Both visual children start hidden; ShowAsPreview, ShowAsConstant or FlashAndDie
            // turns one of them on.
            effects.SetActive(false);
            preview.SetActive(false);
        }

        private void Reset()
        {
            gameObject.layer = (int)GameLayer.AvatarAttack;
        }

        public void OnEnable()
        {
            if (isPreview)
            {
                return;
            }
        }

        public async void OnDisable()
        {
            if (isPreview)
                return;

            // Outside preview mode, entities still inside are reported as removed and the list is
            // emptied, so listeners don't keep stale occupants.
            if (entities.Count > 0) await onRemoveEntities?.Invoke(entities);
            entities.Clear();
        }

        public async Task UpdateOverlap()
        {
            // Transforms moved this frame are pushed to the physics engine first, so the overlap
            // query sees current positions.
            Physics2D.SyncTransforms();

            ContactFilter2D contactFilter = new ContactFilter2D()
            {
                useLayerMask = true,
                layerMask = GameSettings.I.damageCollisionMask
            };

            // At most 32 colliders are collected per query; hits beyond that are not seen.
            Collider2D[] triggerResults = new Collider2D[32];
            int triggers = Physics2D.OverlapCollider(collider, contactFilter, triggerResults);

            // A set, so an entity with several colliders is counted once.
            HashSet<Entity> allEntities = new HashSet<Entity>();

            for (int i = 0; i < triggers; i++)
            {
                Entity entity = triggerResults[i].gameObject.GetComponent<Entity>();
                if (entity == null)
                    continue;

                allEntities.Add(entity);
            }

            List<Entity> gainedEntities = new List<Entity>();
            List<Entity> lostEntities = new List<Entity>();

            foreach (Entity entity in allEntities)
            {
                if (!entities.Contains(entity))
                    gainedEntities.Add(entity);
            }

            foreach (Entity entity in entities)
            {
                if (!allEntities.Contains(entity))
                    lostEntities.Add(entity);
            }

            // Removals are applied and announced before gains. Example: stored {A, B} and a query
            // finding {B, C} reports A as lost, then C as gained, leaving {B, C}.
            if (lostEntities.Count > 0)
            {
                foreach (Entity entity in lostEntities)
                    entities.Remove(entity);

                await onRemoveEntities.Invoke(lostEntities);
            }

            if (gainedEntities.Count > 0)
            {
                entities.AddRange(gainedEntities);
                await onAddEntities.Invoke(gainedEntities);
            }

            // After a one-shot, non-constant pass the area is flagged as preview, so a later
            // OnDisable skips reporting removals.
            if (isOneShot && !isConstant)
                isPreview = true;
        }

        public void ShowAsPreview()
        {
            isPreview = true;

            preview.SetActive(true);
        }

        public void ShowAsConstant()
        {
            if (isOneShot)
            {
                Debug.LogError("Trying to show AOE " + name + " as a constant effect, but it is a one-shot.");
            }

            isPreview = false;
            effects.SetActive(true);
        }

        public async Task FlashAndDie()
        {
            if (!isOneShot)
            {
                Debug.LogError("Trying to flash AOE " + name + ", but it is not a one-shot.");
            }

            preview.SetActive(false);
            effects.SetActive(true);

            await UpdateOverlap();

            // Only the freezeTime hold is awaited by the caller; the destroyDelay wait runs
            // detached in DelayDestroy.
            await Await.Seconds(freezeTime);

            DelayDestroy();
        }

        private async void DelayDestroy()
        {
            await Await.Seconds(destroyDelay);

            Destroy(gameObject);
        }
    }
}
