/*
 * Cancels the beast's attacks when the ability fires and shows the distract alert if at least one
 * was cancelled. All cancels every attack the beast returns. Random cancels one attack picked
 * among the active ones. Hit cancels the first visible, ready attack that targets an entity struck
 * by the projectile, checking the struck entities in order.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.UI;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
    public class DistractBeastEffect : UniversalPlayerAbilityEffect
    {
        public enum CancelMode
        {
            All,
            Random,
            Hit
        }
        
        [SerializeField] private CancelMode cancelMode = CancelMode.Random;
        protected override async Task Execute(

            PlayerAbilityTrigger trigger,
            Projectile projectile = null,
            Records.ImpactRecord impact = null,
            MovePath path = null,
            AreaOfEffect aoe = null,
            int stepCount = 0)
        {
            bool cancelledAttack = false;
            
            switch (cancelMode)
            {
                case CancelMode.All:
                    // Attacks are cancelled whether or not they are active, so the alert shows
                    // whenever the beast returns any attack.
                    foreach (BeastAttack attack in FightManager.I.beast.GetAllAttacks())
                    {
                        attack.Cancel();
                        cancelledAttack = true;
                    }
                    break;
                case CancelMode.Random:
                    BeastAttack[] attacks = FightManager.I.beast
                        .GetAllAttacks()
                        .Where(x => x.isActive).ToArray();

                    // With no active attack, nothing is picked from the empty array and the alert
                    // stays hidden.
                    if (attacks.Length > 0)
                    {
                        attacks.PickRandom().Cancel();
                        cancelledAttack = true;
                    }
                    break;
                case CancelMode.Hit:
                    // Hit mode needs the impact's struck entities. Without an impact, it logs an
                    // error and cancels nothing.
                    if (impact == null)
                    {
                        Debug.LogError($"DistractBeastEffect cancelMode is set to Hit but is not being used in the OnProjectileImpact event.");
                        break;
                    }

                    foreach (Entity entity in impact.hitEntities)
                    {
                        BeastAttack attack = FightManager.I.beast
                            .GetAllAttacks().FirstOrDefault(a => a.attackingEntities.Contains(entity) && a.canAttack && a.isVisible);

                        if (attack != null)
                        {
                            cancelledAttack = true;
                            attack.Cancel();
                            // The loop stops after the first cancel, so at most one attack is
                            // cancelled even when several struck entities are targeted.
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }

            if (cancelledAttack)
            {
                // The alert is started without being awaited, so Execute returns before it
                // finishes showing.
                AsyncUtils.FireAndForget(() => FightViewController.I.distractView.ShowAlert());
            }
        }
    }
}
