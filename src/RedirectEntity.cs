using UnityEngine;

namespace BeastBreaker
{
    // An entity that stands in for another: what is meant for it goes to targetEntity.
    public class RedirectEntity : Entity
    {
        public Entity targetEntity;
    }
}
