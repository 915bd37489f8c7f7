using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// Conversions of property values to the text shown for them.
    /// </summary>
    public static class ConvertProp
    {
        /// <summary>
        /// The value (SI units) as text in the unit in which values of the given class are shown,
        /// followed by the unit name, e.g. "12.5 mm" or "90 °".
        /// </summary>
        public static string ValueToStringD(double siValue, UNIT_CLASS unitClass)
        {
            int unit = Settings.Settings.GetUnits().GetDefaultUnit(unitClass);
            string text = UnitSettings.Format(siValue, unit);
            string unitName = UnitSettings.GetUnitName(unit);
            return unitName.Length == 0 ? text : text + " " + unitName;
        }
    }
}
