/*
 * Holds a data pair naming the entity that dealt the killing blow and the beast that died, both
 * set in the constructor.
 */
using UnityEngine;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.Beasts
{
    public class BeastDeathRecord
    {
        public Entity attackingEntity;
        public Beast targetBeast;

        public BeastDeathRecord (Entity attacker, Beast target)
        {
            attackingEntity = attacker;
            targetBeast = target;
        }
    }
}
