/*
 * Extension methods that report whether an Image still holds a native image handle. They read the
 * non-public "nativeImage" field through reflection. The field lookup runs once and is cached in a
 * static field for all later calls.
 */
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;

namespace System.Drawing
{
    public static class SystemImageExtension
    {
        static System.Reflection.FieldInfo _nativeImageFieldInfo = null;

        public static bool IsValid(this System.Drawing.Image img)
        {
              // Same result as HasNativeImage, under a shorter name.
              return img.HasNativeImage();
        }

        public static bool HasNativeImage(this System.Drawing.Image image)
        {
            // A null image counts as not valid.
            if (image == null)
                return false;

            if (_nativeImageFieldInfo == null)
            {

                // Looks up the non-public instance field of Image matched by this name, once per
                // process.
                _nativeImageFieldInfo =
                    typeof(System.Drawing.Image).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .FirstOrDefault(fi => fi.Name.Match("nativeImage"))
                        .AssertNotNullRedPill("dev.owner");
            }

            // ReSharper disable once PossibleNullReferenceException
            return (IntPtr) _nativeImageFieldInfo.GetValue(image) != IntPtr.Zero;
        }
    }
}
