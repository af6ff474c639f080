// Stand-in for the studio framework's text view under its Vodeo namespace (framework not available here).
namespace Vodeo.Localization
{
    // The same text view under the framework's older namespace (TileModifierView imports it
    // from here).
    public class TextView : Galnefen.Localization.TextView
    {
    }
}
