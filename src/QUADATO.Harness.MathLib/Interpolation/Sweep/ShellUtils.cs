using System;
using System.Collections.Generic;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.MathLib.Interpolation.Flat;

namespace QUADATO.Harness.MathLib.Interpolation.Sweep
{
    /// <summary>
    /// Joins shells given as vertices, face lists ("count, indices...") and texture coordinates.
    /// </summary>
    public static class ShellUtils
    {
        /// <summary>Appends the shells of flat cable branches to the given shell.</summary>
        public static void MergeFlatShell(ref Point3[] vertices, ref int[] faceIndices, ref TCoord[] textureCoords, IEnumerable<FlatShell> shells)
        {
            foreach (FlatShell s in shells)
            {
                if (s != null)
                {
                    AddFace(ref vertices, ref faceIndices, ref textureCoords, s.Vertices, s.Faces, s.TextureCoords);
                }
            }
        }

        /// <summary>
        /// Appends vertices, faces (their indices moved behind the existing vertices) and texture
        /// coordinates (default ones where none are given) to the given shell.
        /// </summary>
        public static void AddFace(ref Point3[] vertices, ref int[] faceIndices, ref TCoord[] textureCoords,
            Point3[] addVertices, int[] addFaceIndices, TCoord[] addTextureCoords)
        {
            vertices = vertices ?? new Point3[0];
            faceIndices = faceIndices ?? new int[0];
            textureCoords = textureCoords ?? new TCoord[0];
            addVertices = addVertices ?? new Point3[0];
            addFaceIndices = addFaceIndices ?? new int[0];

            int offset = vertices.Length;
            var v = new List<Point3>(vertices);
            v.AddRange(addVertices);

            var tc = new List<TCoord>(textureCoords);
            while (tc.Count < offset)
            {
                tc.Add(new TCoord(0f, 0f));
            }
            for (int i = 0; i < addVertices.Length; i++)
            {
                tc.Add(addTextureCoords != null && i < addTextureCoords.Length ? addTextureCoords[i] : new TCoord(0f, 0f));
            }

            var f = new List<int>(faceIndices);
            int pos = 0;
            while (pos < addFaceIndices.Length)
            {
                int n = Math.Abs(addFaceIndices[pos]);
                f.Add(addFaceIndices[pos]);
                for (int k = 1; k <= n && pos + k < addFaceIndices.Length; k++)
                {
                    f.Add(addFaceIndices[pos + k] + offset);
                }
                pos += n + 1;
            }

            vertices = v.ToArray();
            faceIndices = f.ToArray();
            textureCoords = tc.ToArray();
        }
    }
}
