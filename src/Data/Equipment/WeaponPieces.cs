/*
 * Weapon subclasses for the bow, the sword and shield, the hammer and the spellbook, in three
 * forms. There are full kits, single parts with a nested PartType, and crafting components with a
 * separate top-level enum. The part and component enums list the same pieces but are different
 * types, so one cannot be compared or assigned to the other without a cast.
 */
namespace BeastBreaker.Data.Equipment
{
    // Full weapon kits.
    public class BowKit : Weapon
    {
    }

    public class SwordShieldKit : Weapon
    {
    }

    public class HammerKit : Weapon
    {
    }

    public class SpellbookKit : Weapon
    {
    }

    // Single pieces of a weapon.
    public class BowPart : Weapon
    {
        public enum PartType
        {
            BOW,
            STRING
        }

        public PartType partType;
    }

    public class SwordShieldPart : Weapon
    {
        public enum PartType
        {
            SWORD,
            SHIELD
        }

        public PartType partType;
    }

    public class HammerPart : Weapon
    {
        /// <summary>
        /// Like the sword kit, the hammer's second piece is a shield; HammerComponentType mirrors
        /// this list.
        /// </summary>
        public enum PartType
        {
            HAMMER,
            SHIELD
        }

        public PartType partType;
    }

    public enum BowComponentType
    {
        BOW,
        STRING
    }

    public enum SwordComponentType
    {
        SWORD,
        SHIELD
    }

    public enum HammerComponentType
    {
        HAMMER,
        SHIELD
    }

    // Weapon components, the pieces of the crafting system.
    public class BowComponent : Weapon
    {
        /// <summary>
        /// Typed by the top-level BowComponentType, not by BowPart.PartType, even though both name
        /// the same two pieces.
        /// </summary>
        public BowComponentType compType;
    }

    public class SwordShieldComponent : Weapon
    {
        public SwordComponentType compType;
    }

    public class HammerComponent : Weapon
    {
        public HammerComponentType compType;
    }
}
