using System;
using System.ComponentModel;
using System.Diagnostics;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Core.Utils
{
    /// <summary>
    /// General helpers: flags, type tests, the designer test and rounded length properties.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// True when the code runs inside the Visual Studio designer.
        /// </summary>
        public static bool IsInDesigner()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;
            // The license manager does not report design time in every context, so the host
            // process name is checked as well; the using block releases the process handle.
            using (Process process = Process.GetCurrentProcess())
            {
                return string.Equals(process.ProcessName, "devenv", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// True when all bits of <paramref name="flag"/> are set in <paramref name="flags"/>.
        /// </summary>
        public static bool TestFlag(int flags, int flag)
        {
            // A zero flag always tests true. With flags 6, flag 2 gives true and flag 3 gives
            // false, because bit 0 is clear.
            return (flags & flag) == flag;
        }

        /// <summary>
        /// Returns <paramref name="flags"/> with the bits of <paramref name="flag"/> set or cleared.
        /// </summary>
        public static byte SetFlag(byte flags, byte flag, bool value)
        {
            // The operators work on int; the cast keeps the low eight bits.
            return value ? (byte)(flags | flag) : (byte)(flags & ~flag);
        }

        /// <summary>
        /// True when the object is exactly of type <typeparamref name="T"/> (not of a derived type).
        /// </summary>
        public static bool IsTypeof<T>(object obj)
        {
            return obj != null && obj.GetType() == typeof(T);
        }

        /// <summary>
        /// A deep copy of the object, made by writing it with the persistence serializer in the given
        /// format and reading it back (null gives the default value).
        /// </summary>
        public static T MemoryClone<T>(T obj, SerializeFormat format = SerializeFormat.FlexMemory)
        {
            if (obj == null)
                return default(T);
            // Only members the persistence serializer writes survive the copy.
            return (T)Serializer.Deserialize(Serializer.Serialize(obj, format), format);
        }

        /// <summary>
        /// A length property holding <paramref name="length"/> (metres) rounded, in the length unit of
        /// the settings, to a multiple of <paramref name="round"/> (a zero or negative step does not round).
        /// </summary>
        public static Property RoundLengthProperty(float length, double round)
        {
            int unit = Settings.Settings.GetUnits().Length;
            double value = UnitSettings.FromSI(length, unit);
            // If the unit is millimetres, 0.1234 m becomes 123.4. With round 5 it becomes 125,
            // stored back as 0.125 m.
            if (round > 0)
                value = Math.Round(value / round) * round;
            var property = new Property(UNIT_CLASS.LENGTH, new ValueHolder(UnitSettings.ToSI(value, unit), unit));
            property.SetUpStrVal();
            return property;
        }
    }
}
