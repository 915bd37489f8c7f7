/*
 * Scene-node geometry queries: local and non-local bounding boxes, bounding spheres, shell
 * vertices and collision tests against a geometry. It also prints a renderable into a
 * System.Drawing.Graphics.
 */
using System.Collections.Generic;
using System.Drawing;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IGraphicsLibrary
    {
        Box GetBoundingBoxLocal(SceneNode node);
        Box GetBoundingBox(SceneNode n);
        Sphere GetBoundingSphere(SceneNode n);

        /// <summary>
        /// Returns its results only through out parameters: a vertex list and an int index list.
        /// </summary>
        void GetShellVertices(Geometry g, out Point3List vertices, out List<int> indices);

        /// <summary>
        /// Returns the colliding nodes, and through an out dictionary a Point3ListList for each
        /// node.
        /// </summary>
        IEnumerable<SceneNode> GetCollidingGeometries(IGraphicsControl grControl, SceneNode node, Geometry g, out Dictionary<SceneNode, Point3ListList> collisionPaths);

        /// <summary>
        /// Takes paper size and margins alongside the camera and a print3d flag.
        /// </summary>
        void Print(IRenderable rnd, System.Drawing.Graphics graphics, IGraphicsControl graphicsControl, QUADATO.Harness.Core.Graphicals.CameraBase cam, QUADATO.Harness.Common.Structures.MarginsF margins, SizeF paperSize, bool print3d);
    }
}
