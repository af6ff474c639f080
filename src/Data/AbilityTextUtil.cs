using System.Text.RegularExpressions;

namespace BeastBreaker.Data
{
    // Builds ability texts: each {id} in the text becomes the current value of the ability's
    // variable with that id; unknown ids are left as they are.
    public static class AbilityTextUtil
    {
        public static string BuildTooltipString(AbilityVariableData data, string text, bool isUpgraded)
        {
            if (string.IsNullOrEmpty(text) || data == null)
            {
                return text;
            }
            return Regex.Replace(text, @"\{([^{}]+)\}", match =>
            {
                AbilityVariable variable = data.GetVariable(match.Groups[1].Value);
                return variable == null ? match.Value : data.CalculateVariable(variable, isUpgraded).ToString();
            });
        }
    }
}
