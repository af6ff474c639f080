/*
 * Drives a ball that travels a number of steps along a line-shaped warning zone. SetMoveDistance
 * converts steps to world distance and resizes the zone's TileShape_Line. ResolveMovement shows
 * the ball and starts its movement coroutine. The ball's collider and graphic are turned off each
 * time the component is enabled. EvaluateAllOverlappingEntities tracks which of the zone's
 * possible entities lie within the collider's radius.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObsaLio;
using ObsaLio.ScriptableVariables;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Impacts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    public class DamageBallInstance : MonoBehaviour
    {
        public Entity entity { get; private set; }
        [Header("Tweaks")]
        public int maxSteps = 100;

        public List<Entity> overlappingEntities { get; private set; }

        public BeastAttack warningZone;
        public CircleCollider2D circleCollider;
        public GameObject graphicObject;

        private float moveDistance;
        private float maxMoveDistance => maxSteps * GameSettings.I.stepSize;

        private void Awake()
        {
            entity = GetComponent<Entity>();

            overlappingEntities = new List<Entity>();
        }

        private void OnEnable()
        {
            // Enabling the component leaves the ball hidden and non-colliding until
            // ResolveMovement calls EnableBall.
            DisableBall();
        }

        private void OnDisable()
        {
            overlappingEntities.Clear();
        }

        private void EvaluateAllOverlappingEntities()
        {
            List<Entity> foundEntities = new List<Entity>();

            foreach (Entity entity in warningZone.GetAllPossibleEntities())
            {
                // The test measures the entity's transform position against the collider radius
                // directly, instead of running a physics query.
                if (VoHelp2D.IsPointInCircle(entity.transform.position, transform.position, circleCollider.radius))
                {
                    // Only entities missing from the previous list trigger OnEntityOverlap, so
                    // each entry into the circle is reported once.
                    if (!overlappingEntities.Contains(entity))
                    {
                        OnEntityOverlap(entity);
                    }

                    foundEntities.Add(entity);
                }
            }

            // Replacing the list drops the entities that have left the circle.
            overlappingEntities = foundEntities;
        }

        public void SetMoveDistance(int steps)
        {
            // Example: 3 steps with a stepSize of 100 gives a line length of 300.
            moveDistance = steps * GameSettings.I.stepSize;

            warningZone.GetComponent<TileShape_Line>().length = moveDistance;
            warningZone.RefreshShape();
        }

        public void ResolveMovement()
        {
            EnableBall();

            StartCoroutine(ResolveMovementCo());
        }

        public void DisableBall()
        {
            circleCollider.enabled = false;
            graphicObject.SetActive(false);
        }

        public void EnableBall()
        {
            circleCollider.enabled = true;
            graphicObject.SetActive(true);
        }

        private void OnEntityOverlap(Entity entity)
        {
        }

        private IEnumerator ResolveMovementCo()
        {
            yield return null;
        }
    }
}
