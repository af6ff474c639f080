/*
 * Base class for one thing a status field does to the avatar; StatusField awaits Apply on each of
 * its effects in turn.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.StatusFields {
    public abstract class StatusFieldEffect : MonoBehaviour {
        public abstract Task Apply(Avatar target);
    }
}
