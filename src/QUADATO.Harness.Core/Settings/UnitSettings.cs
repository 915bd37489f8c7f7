using System;
using System.Globalization;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Core.Settings
{
    /// <summary>
    /// The units in which values are shown, and the conversion of values between SI units
    /// (metres, radians) and the shown units.
    /// </summary>
    [Serializable]
    public class UnitSettings
    {
        private int _length = (int)UNIT.MM;
        private int _angle = (int)UNIT.DEG;

        /// <summary>
        /// Unit in which lengths are shown (a <see cref="UNIT"/> value).
        /// </summary>
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Unit in which angles are shown (a <see cref="UNIT"/> value).
        /// </summary>
        public int Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        /// <summary>
        /// Gets the unit in which values of the given unit class are shown.
        /// </summary>
        public int GetDefaultUnit(UNIT_CLASS unitClass)
        {
            switch (unitClass)
            {
                case UNIT_CLASS.ANGLE:
                    return _angle;
                case UNIT_CLASS.NONE:
                case UNIT_CLASS.UNITLESS:
                case UNIT_CLASS.SCALE:
                case UNIT_CLASS.PERCENT:
                case UNIT_CLASS.RELATION:
                case UNIT_CLASS.SENSITIVE:
                    return (int)UNIT.NONE;
                default:
                    return _length;
            }
        }

        /// <summary>
        /// Gets how many SI units (metres, radians) one of the given unit is.
        /// </summary>
        public static double GetFactor(int unit)
        {
            switch ((UNIT)unit)
            {
                case UNIT.CM:
                    return 0.01;
                case UNIT.MM:
                    return 0.001;
                case UNIT.IN:
                    return 0.0254;
                case UNIT.FT:
                    return 0.3048;
                case UNIT.DEG:
                    return Math.PI / 180.0;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// Gets the short name of the unit shown after a value ("mm", "°", ...).
        /// </summary>
        public static string GetUnitName(int unit)
        {
            switch ((UNIT)unit)
            {
                case UNIT.M:
                    return "m";
                case UNIT.CM:
                    return "cm";
                case UNIT.MM:
                    return "mm";
                case UNIT.IN:
                    return "in";
                case UNIT.FT:
                    return "ft";
                case UNIT.RAD:
                    return "rad";
                case UNIT.DEG:
                    return "°";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Converts a value in SI units to the given unit.
        /// </summary>
        public static double FromSI(double siValue, int unit)
        {
            return siValue / GetFactor(unit);
        }

        /// <summary>
        /// Converts a value in the given unit to SI units.
        /// </summary>
        public static double ToSI(double value, int unit)
        {
            return value * GetFactor(unit);
        }

        /// <summary>
        /// Formats a value in SI units as the number shown in the given unit (without the unit name).
        /// </summary>
        public static string Format(double siValue, int unit)
        {
            return FromSI(siValue, unit).ToString("0.###", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Finds the unit whose short name is given; false when there is none.
        /// </summary>
        public static bool TryGetUnit(string name, out int unit)
        {
            foreach (UNIT u in Enum.GetValues(typeof(UNIT)))
            {
                if (u != UNIT.NONE && string.Equals(GetUnitName((int)u), name, StringComparison.OrdinalIgnoreCase))
                {
                    unit = (int)u;
                    return true;
                }
            }
            unit = (int)UNIT.NONE;
            return false;
        }
    }
}
