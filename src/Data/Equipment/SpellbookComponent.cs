namespace BeastBreaker.Data.Equipment
{
    // The spellbook's fixed Run and Shuffle pages, equipped ahead of the spellbook itself.
    public class SpellbookComponent : Weapon
    {
    }
}
