// Stand-in for framework namespaces that the game imports but takes nothing from (framework not available here): a
// using directive needs its namespace to exist, so each gets one empty marker type. (The game reaches the framework's
// inspector attributes, VoHelp2D and ToggleButtonGroup through the global namespace; see those files.)
namespace Galnefen.Attributes
{
    public static class AttributesNamespace
    {
    }
}

namespace Galnefen.AssetManagement
{
    public static class AssetManagementNamespace
    {
    }
}

namespace Galnefen.Numbers
{
    public static class NumbersNamespace
    {
    }
}

namespace Galnefen.UI
{
    public static class UINamespace
    {
    }
}

namespace Galnefen.Util.Extension
{
    public static class ExtensionNamespace
    {
    }
}

namespace Galnefen.GameDesign.Resources
{
    public static class ResourcesNamespace
    {
    }
}

namespace Vodeo.Attributes
{
    public static class AttributesNamespace
    {
    }
}

namespace Vodeo.AssetManagement
{
    public static class AssetManagementNamespace
    {
    }
}

namespace ObsaLio
{
    public static class ObsaLioNamespace
    {
    }
}

namespace ObsaLio.ScriptableVariables
{
    public static class ScriptableVariablesNamespace
    {
    }
}

namespace VoPackages
{
    public static class VoPackagesNamespace
    {
    }
}
