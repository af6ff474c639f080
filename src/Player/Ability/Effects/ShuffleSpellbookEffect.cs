/*
 * At ability start, shuffles the target avatar's spellbook spread, treating its weapon as a
 * spellbook view and waiting for the shuffle to finish.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Player.Weapons;

namespace BeastBreaker.Player.Ability.Effects {
    public class ShuffleSpellbookEffect : PlayerAbilityEffect, IAbilityStart {
        public async Task OnAbilityStart() {
            await(this.ability.targetAvatar.weapon as SpellbookViewController).ShuffleSpread(true);
        }
    }
}
