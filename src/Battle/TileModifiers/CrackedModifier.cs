/*
 * Adds bonusDamage to every attack on this tile that does not come from a battle companion, and
 * stamps "CRACKED" each time. Only a non-redirect part hooks onAttacked and onDie. When the part
 * dies, the modifier removes itself.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Player.Weapons.Projectiles;
using BeastBreaker.Records;
using UnityEngine;
 
 namespace BeastBreaker.Battle.TileModifiers
 {
     /// <summary>
     /// This modifier boosts incoming damage when attacked.
     /// </summary>
     public class CrackedModifier : TileModifier
     {
         [SerializeField] int bonusDamage;
         
         [SerializeField] MeshGenerator meshGenerator;
 
         protected override void StartEvents()
         {
             CreateOverlay(meshGenerator);
             
             if (!isRedirectEntity)
             {
                 beastPart.entity.onAttacked += OnAttacked;
                 beastPart.entity.onDie += OnDied;
             }
         }
 
         protected override void StopEvents()
         {
             if (beastPart == null || isRedirectEntity)
                 return;
             
             beastPart.entity.onAttacked -= OnAttacked;
             beastPart.entity.onDie -= OnDied;
         }
         
         /// <summary>
         /// Changes the damage carried by the attack record; for example, a 2-damage hit with
         /// bonusDamage 3 leaves the record at 5.
         /// </summary>
         async Task OnAttacked(AttackRecord record)
         {
             // Companion attacks get neither the bonus nor the stamp.
             if (record.attacker is BattleCompanion)
                 return;
             
             await record.damage.Gain(bonusDamage);
             
             // Shown on every qualifying attack, not just the first, since the modifier stays
             // until the part dies.
             SingletonManager<VoStampManager>.I.Stamp("CRACKED", Color.yellow, 
                 transform.position, VisualSettings.I.genericStamp, restrictBounds: FightManager.I.arena.bounds);
         }
         
         async Task OnDied(DeathRecord record)
         {
             beastPart.RemoveTileModifier(this);
         }
     }
 }
