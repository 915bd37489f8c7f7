using QUADATO.Harness.MathLib.DataHolders;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// A shell (vertices, face list "count, indices..." and texture coordinates) of a flat cable branch.
    /// </summary>
    public class FlatShell
    {
        /// <summary>Creates a shell.</summary>
        public FlatShell(Point3[] vertices, int[] faces, TCoord[] textureCoords)
        {
            Vertices = vertices;
            Faces = faces;
            TextureCoords = textureCoords;
        }

        /// <summary>Vertices.</summary>
        public Point3[] Vertices { get; private set; }

        /// <summary>Face list: for each face its vertex count followed by the vertex indices.</summary>
        public int[] Faces { get; private set; }

        /// <summary>Texture coordinate of each vertex.</summary>
        public TCoord[] TextureCoords { get; private set; }
    }
}
