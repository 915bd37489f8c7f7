/*
 * Turns a flat path into one triangle-style mesh made of vertices, face indices and texture
 * coordinates. First each branch's points are swept into a shell by an `Interpolator`, whose break
 * angle comes from the quality setting. The shells are merged into the output arrays. Then each
 * branch gets two caps, one at its first point and one at its last, appended in that order. The
 * overload for a general `Base.Geometry` produces nothing and returns false.
 */
using System.Linq;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.MathLib.Interpolation.Sweep;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    public static class GeometryTesselator
    {
        /// <summary>
        /// Always returns false, with every output set to null.
        /// </summary>
        public static bool Tesselate(Base.Geometry g, Quality quality, out Point3[] vertices, out int[] faceIndices,
            out Vector3[] normals, out TCoord[] textureCoords)
        {
            vertices = null;
            faceIndices = null;
            normals = null;
            textureCoords = null;
            return false;
        }

        public static bool Tesselate(Volumetric.FlatPathBase flatPath, Quality quality, out Point3[] vertices, out int[] faceIndices, out Vector3[] normals, out TCoord[] textureCoords)
        {
            // The outputs start as null because `ShellUtils` receives them by `ref` and grows them
            // with each merge and cap. `normals` is never filled and stays null.
            textureCoords = null;
            normals = null;
            vertices = null;
            faceIndices = null;

            float breakAngle = PolycylinderInterpolation.GetBreakAngle(quality);

            var i = new Interpolator(breakAngle);

            var flatShells = flatPath.GetBranches()
                                     .Select(b => i.GetBranchShell(flatPath.GetBranchPoints(b)))
                                     .ToList();
            ShellUtils.MergeFlatShell(ref vertices, ref faceIndices, ref textureCoords, flatShells);

            // The opening caps come from each branch's first point and the closing caps from its
            // last point. All opening caps are appended before any closing cap.
            var fpointsOpen = flatPath.GetBranches().Select(b => flatPath.GetBranchPoints(b).First());
            var fpointsClose = flatPath.GetBranches().Select(b => flatPath.GetBranchPoints(b).Last());

            foreach (var fpoint in fpointsOpen)
            {
                CreateFlatCap(fpoint, false, out Point3[] flatVertices, out int[] flatFaceIndices, out TCoord[] flatCoord);
                ShellUtils.AddFace(ref vertices, ref faceIndices, ref textureCoords, flatVertices, flatFaceIndices, flatCoord);
            }

            foreach (var fpoint in fpointsClose)
            {
                CreateFlatCap(fpoint, true, out Point3[] flatVertices, out int[] flatFaceIndices, out TCoord[] flatCoord);
                ShellUtils.AddFace(ref vertices, ref faceIndices, ref textureCoords, flatVertices, flatFaceIndices, flatCoord);
            }
            // Returns true whatever the branch count. With no branches, the arrays are left as
            // `ShellUtils` returns them from an empty merge.
            return true;
        }

        /// <summary>
        /// Builds a single cap face from the cross-section profile of `fpoint`. The profile array
        /// itself becomes the vertex list, so `ComputeProfile` has to run first.
        /// </summary>
        private static void CreateFlatCap(FlatPoint fpoint, bool clockWise, out Point3[] vertices, out int[] faceIndices, out TCoord[] textureCoords)
        {
            // All four corners share the texture coordinate (1.0, 0.5).
            textureCoords = new TCoord[] { new TCoord(1.0f, 0.5f), new TCoord(1.0f, 0.5f), new TCoord(1.0f, 0.5f), new TCoord(1.0f, 0.5f) };

            fpoint.ComputeProfile();

            vertices = fpoint.Profile;
            // Both index lists start with 4, 0. The closing cap then visits 3, 2, 1 and the
            // opening cap visits 1, 2, 3, so the two caps wind in opposite directions.
            faceIndices = clockWise ? new[] { 4, 0, 3, 2, 1 } : new[] { 4, 0, 1, 2, 3 };
        }
    }
}
