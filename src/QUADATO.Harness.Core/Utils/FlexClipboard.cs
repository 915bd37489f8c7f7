namespace QUADATO.Harness.Core.Utils
{
    /// <summary>
    /// The application clipboard of the graphics objects.
    /// </summary>
    public static class FlexClipboard
    {
        /// <summary>
        /// Kind of the objects on the clipboard; only objects of a matching kind are pasted.
        /// </summary>
        public enum Type
        {
            /// <summary>Nothing (the object is not copied).</summary>
            NULL = 0,
            /// <summary>3D renderables.</summary>
            R3D,
            /// <summary>Library 3D objects.</summary>
            Lib3D,
            /// <summary>Parts.</summary>
            PARTS,
            /// <summary>Paths (bundles).</summary>
            Path,
            /// <summary>2D graphics.</summary>
            GRAPHICS_2D,
            /// <summary>2D graphics that may also be pasted into drawings.</summary>
            GRAPHICS_2D_AND_DRAWING,
            /// <summary>Extended 2D objects.</summary>
            TwoDExtendedObject
        }
    }
}
