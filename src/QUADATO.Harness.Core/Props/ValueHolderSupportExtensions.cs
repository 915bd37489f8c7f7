using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// Helpers of <see cref="IValueHolderSupport"/> objects: fill value holder vectors from vectors.
    /// </summary>
    public static class ValueHolderSupportExtensions
    {
        /// <summary>
        /// Fills <paramref name="target"/> with the vector's values (SI units). The units are taken from
        /// <paramref name="units"/> (x, y, z) when given, else the target keeps its units; a new target
        /// gets the length unit of the settings.
        /// </summary>
        public static void FillVHV(this IValueHolderSupport owner, Vector3 value, int[] units, ref ValueHolderLightVector target)
        {
            Fill(value.X, value.Y, value.Z, units, ref target);
        }

        /// <summary>
        /// Fills <paramref name="target"/> with the point's coordinates, as
        /// <see cref="FillVHV(IValueHolderSupport, Vector3, int[], ref ValueHolderLightVector)"/>.
        /// </summary>
        public static void FillVHV(this IValueHolderSupport owner, Point3 value, int[] units, ref ValueHolderLightVector target)
        {
            Fill(value.X, value.Y, value.Z, units, ref target);
        }

        private static void Fill(float x, float y, float z, int[] units, ref ValueHolderLightVector target)
        {
            if (target == null)
            {
                int length = Settings.Settings.GetUnits().Length;
                target = new ValueHolderLightVector(0, 0, 0, length);
            }
            int ux = units != null && units.Length > 0 ? units[0] : target.X.Unit;
            int uy = units != null && units.Length > 1 ? units[1] : target.Y.Unit;
            int uz = units != null && units.Length > 2 ? units[2] : target.Z.Unit;
            target.X = new ValueHolderLight(x, ux);
            target.Y = new ValueHolderLight(y, uy);
            target.Z = new ValueHolderLight(z, uz);
        }
    }
}
