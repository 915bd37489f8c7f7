using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Names of colours.
    /// </summary>
    public static class FlexColors
    {
        /// <summary>
        /// The palette name of a colour (same RGB), or "#RRGGBB" when it has none;
        /// with <paramref name="withAlpha"/> a non-opaque alpha is added ("_a" and 0..255).
        /// </summary>
        public static string GetName(FlexColor c, bool withAlpha = false)
        {
            if (!c.IsValid()) return FlexNamedColor.Empty.ToString();
            string name = null;
            foreach (KeyValuePair<FlexNamedColor, FlexColor> nc in FlexColor.Colors)
            {
                if (nc.Key == FlexNamedColor.Empty) continue;
                if (nc.Value.R255() == c.R255() && nc.Value.G255() == c.G255() && nc.Value.B255() == c.B255())
                {
                    name = nc.Key.ToString();
                    break;
                }
            }
            if (name == null) name = "#" + c.R255().ToString("X2") + c.G255().ToString("X2") + c.B255().ToString("X2");
            if (withAlpha && !float.IsNaN(c.A) && c.A255() != 255) name += "_a" + c.A255();
            return name;
        }
    }
}
