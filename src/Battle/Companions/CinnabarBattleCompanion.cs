/*
 * Cinnabar's battle action, which puts a swarm on the player's avatar. After preDelay it spawns
 * the swarm effect at the avatar's position and plays the swarm sound. It then waits swarmTime and
 * applies two configured status effects, each with its own value, in a fixed order. A final
 * postDelay pause runs before the task completes.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.StatusEffects;
using FMODUnity;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Companions
{
    public class CinnabarBattleCompanion : BattleCompanion
    {
        [SerializeField] private float preDelay = 0.1f;
        [SerializeField] [EventRef] private string swarmSound;
        [SerializeField] private float swarmTime = 3.0f;
        [SerializeField] private GameObject swarmEffect;
        [SerializeField] private StatusEffect statusEffectPrefab1;
        [SerializeField] private int statusEffectValue1;
        [SerializeField] private StatusEffect statusEffectPrefab2;
        [SerializeField] private int statusEffectValue2;
        [SerializeField] private float postDelay = 0.2f;

        #region Overrides of BattleCompanion

        public override async Task Execute()
        {
            isUsed = true;
            await Await.Seconds(preDelay);
            // The avatar is read only after the first delay, so the reference is taken at the
            // moment the swarm appears.
            var avatar = FightManager.I.avatar;
            Instantiate(swarmEffect).transform.position = avatar.transform.position;
            SoundController.I.PlayOneShot(swarmSound);
            await Await.Seconds(swarmTime);
            // The effects are applied only after the swarm has played for swarmTime, not when it
            // first appears.
            avatar.AddStatusEffect(statusEffectPrefab1, statusEffectValue1);
            avatar.AddStatusEffect(statusEffectPrefab2, statusEffectValue2);
            await Await.Seconds(postDelay);
        }

        #endregion
        
    }
}
