/*
 * Records a single projectile impact: its position, the directions before and after it, the
 * surface normal, flags for the kind of impact, and the entities hit. The angles and the beast and
 * damage queries are computed on demand from the stored directions and entity list. Because of
 * that, they reflect any later AddEntity or SetEntities call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Records
{
    public class ImpactRecord
    {
        public Projectile projectile;
        public Vector2 pos { get; private set; }
        public Vector2 preImpactDir { get; private set; }
        public Vector2 postImpactDir { get; private set; }
        public Vector2 normalDir { get; private set; }
        public float normalAngle => VoHelp2D.GetAngle(normalDir);
        public float preImpactAngle => VoHelp2D.GetAngle(preImpactDir);
        public float postImpactAngle => VoHelp2D.GetAngle(postImpactDir);
        public bool isBounce { get; private set; }
        public bool isPierce { get; private set; }
        public bool isGrind { get; private set; }
        public bool isAreaOfEffect { get; private set; }
        public int index;
        public int bounceIndex;
        public int numObjectsHit;
        public List<Entity> hitEntities { get; private set; }
        public bool didHitArena { get; set; }
        public bool didHitBeast => hitEntities.Any(e => e.isBeastComponent);
        /// <summary>
        /// Any hit entity that is breakable, a core or a scale makes this true; an empty list gives
        /// false.
        /// </summary>
        public bool canDoDamage => hitEntities.Any(e => e.isBeastBreakable || e.isBeastCore || e.isBeastScale);
        public bool didHitCore => hitEntities.Any(e => e.isBeastCore);

        public ImpactRecord(Projectile projectile, Vector2 pos, Vector2 preImpactDir, Vector2 postImpactDir, Vector2 normalDir, int numObjectsHit, bool isPierce, bool isGrind, bool isAreaOfEffect)
        {
            this.projectile = projectile;
            this.pos = pos;
            this.preImpactDir = preImpactDir;
            this.postImpactDir = postImpactDir;
            this.normalDir = normalDir;
            // A grind never counts as a bounce; otherwise any change of direction, compared
            // exactly, makes this a bounce.
            this.isBounce = !isGrind && preImpactDir != postImpactDir;
            this.numObjectsHit = numObjectsHit;
            this.isPierce = isPierce;
            this.isGrind = isGrind;
            this.isAreaOfEffect = isAreaOfEffect;
            hitEntities = new List<Entity>();
        }

        public void AddEntity(Entity entity)
        {
            // Null entities are dropped, so this method never adds a null to the list.
            if (entity == null) return;
            hitEntities.Add(entity);
        }

        public void SetEntities(List<Entity> entities)
        {
            // The caller's list is stored by reference, so later changes to it show up in this
            // record's queries.
            hitEntities = entities;
        }

        public override string ToString()
        {
            // Only the first hit entity is named, even when several were hit.
            if (hitEntities.Count == 0) return $"({projectile.name} -> No hits)";
            return $"({projectile.name} -> hit {hitEntities[0].name})";
        }
    }
}
