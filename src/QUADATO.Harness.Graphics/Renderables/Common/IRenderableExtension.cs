using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System.Collections.Generic;
using System.Xml.Serialization;
using static QUADATO.Harness.Graphics.Renderables.Lib3D.R3DCoordinateSystemBase;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Extension methods for IRenderable
    /// </summary>
    public static class IRenderableExtension
    {
        #region Matrix and Transform extensions
        /// <summary>
        /// Gets the local transform.
        /// </summary>
        /// <param name="rnd">The RNDR.</param>
        /// <param name="includeCTransform">if set to <c>true</c> [include c transform].</param>
        /// <returns></returns>
        public static Matrix4 GetLocalTransform(this IRenderable rnd, bool includeCTransform = true)
        {
            // New-style renderables return their node matrix; includeCTransform has no effect for
            // them.
            if (rnd is BaseRenderable_New brn)
                return brn.Node.Matrix;

            if (rnd is NonInclude.BaseTransformRenderable_NI ci)
            {
                var _CMatInverse = Matrix4.Identity;
                // Multiplying by the inverse on the right cancels the construction matrix out of
                // the result.
                if (!includeCTransform)
                    _CMatInverse = ci.Construction.Matrix.Inverse();
                return ci.TransformLocal * _CMatInverse;
            }

            // Any other renderable counts as untransformed.
            return Matrix4.Identity;
        }

        /// <summary>
        /// Same dispatch as GetLocalTransform, but returns the net matrix instead of the local one.
        /// </summary>
        public static Matrix4 GetNetTransform(this IRenderable rnd, bool includeCTransform = true)
        {
            if (rnd is BaseRenderable_New brn)
                return brn.Node.NetMatrix;

            if (rnd is NonInclude.BaseTransformRenderable_NI ci)
            {
                var _CMatInverse = Matrix4.Identity;
                if (!includeCTransform)
                    _CMatInverse = ci.Construction.Matrix.Inverse();

                return ci.Transform.Matrix * _CMatInverse;
            }

            return Matrix4.Identity;
        }
        #endregion

        /// <summary>
        /// Get the SceneNode if its a basetransformrenderable
        /// otherwise returns null
        /// </summary>
        /// <param name="rnd"></param>
        /// <returns></returns>
        public static SceneNode GetNode(this IRenderable rnd)
        {
            // Only BaseRenderable_New has a node; every other renderable gives null.
            if (rnd is BaseRenderable_New bs)
                return bs.Node;

            return null;
        }
        #region BoundingBox
        /// <summary>
        /// Uncached computation of the real bounding box in local space coordinates.
        /// This is a recursive function, child renderables are included as well.
        /// </summary>
        /// <param name="rnd">Renderable to compute.</param>
        /// <param name="ignoreCoordinateSystems">if set to <c>true</c> [ignore coordinate systems].</param>
        /// <returns>
        /// Returns the net BoundingBox. If no valid boundingboxes could be computed, this function
        /// returns a invalid Box. So check for validity of the resulting Box before use.
        /// </returns>
        public static Box ComputeBoundingBox(this IRenderable rnd, bool ignoreCoordinateSystems = true)
        {
            // Starts invalid, so nothing contributing leaves the result invalid.
            var object_bounds = Box.Invalid;

            // When ignored, a coordinate system and all of its children add nothing.
            if ((rnd is R3DCoordinateSystemBase) && ignoreCoordinateSystems)
                return object_bounds;

            foreach (var child_rndr in rnd.Children)
            {
                // Children opted out of bounds are skipped. The recursion keeps the same flag.
                if (!child_rndr.UseForBoundingBox)
                    continue;

                object_bounds.Add(child_rndr.ComputeBoundingBox(ignoreCoordinateSystems));
            }
            switch (rnd)
            {
                // NURBS and text add their own BoundingBox as is, with no net transform applied
                // here.
                case R2DNurbs _:
                case R2DText _:
                    {
                        object_bounds.Add(rnd.BoundingBox);
                        return object_bounds;
                    }
                // Transform renderables add each included segment vertex after the net transform;
                // a null vertex list counts as empty. Imported vector text falls through to
                // default.
                case ITransformRenderable tr when !(rnd is IImportedVectorTextRenderable):
                    {
                        var tr_mat = tr.GetNetTransform(false);
                        foreach (var v in GraphicsLibrary.Instance.GetVerticesOfIncludedSegments(tr) ?? new Point3[0])
                            object_bounds.Add((tr_mat * v).ToVector3());
                        break;
                    }
                default:
                    // The local box is transformed by the net matrix without the construction
                    // transform.
                    object_bounds.Add(rnd.GetNetTransform(false) * rnd.BoundingBoxLocal);
                    break;
            }

            return object_bounds;
        }
        #endregion

        #region GetUngroupedChildren
        /// <summary>
        /// Returns all children for this renderable excluding groups
        /// </summary>
        /// <param name="renderable">Parent renderable object</param>
        /// <returns>Enumeration</returns>
        public static IEnumerable<IRenderable> GetUngroupedChildren(this IRenderable renderable)
        {
            // A null renderable yields an empty sequence.
            if (renderable == null)
                yield break;

            foreach (var child in renderable.Children)
            {
                // Groups are flattened recursively. A group itself is never yielded, only its
                // non-group descendants.
                if (child is IRenderableGroup)
                {
                    foreach (var subChildRenderable in child.GetUngroupedChildren())
                        yield return subChildRenderable;
                    continue;
                }
                yield return child;
            }
        }
        #endregion
    }
}
