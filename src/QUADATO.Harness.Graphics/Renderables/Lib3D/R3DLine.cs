/*
 * Draws a straight 3D line whose live start, end and width sit in one Line3DGeometry, while the
 * construction values (origin, start-to-end vector, width, pattern and caps) are kept in
 * serialized fields. Every shorter constructor chains into the full one with width 0, a solid
 * pattern and flat caps. The geometry is found in the scene node by SetUpGeometries, or made as a
 * zero-length placeholder by CreateGeometries, and the point and width properties then read and
 * write it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

using Line3DGeometry = QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric.Line3DGeometry;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_line")]
    public class R3DLine : R3DBaseTransformRenderable, IR3DImportedGeometry
    {
        [Serialized("orig")] protected Point3 _origin;
        [Serialized("size")] protected Vector3 _size;
        [Serialized("width")] protected int _width;
        [Serialized("pattern")] protected LPattern _pattern;
        [Serialized("scap")] protected LCap _startCap;
        [Serialized("ecap")] protected LCap _endCap;

        protected R3DLine()
        {
        }

        public R3DLine(Point3 start, Point3 end, IRenderableParams param)
            : this(start, end, 0, LPattern.Solid, LCap.Flat, LCap.Flat, param)
        {
        }

        /// <summary>
        /// Creates a line to be used in renderable scene.
        /// </summary>
        public R3DLine(Point3 start, Point3 end, int width, IRenderableParams param) : this(start, end, width,
            LPattern.Solid, LCap.Flat, LCap.Flat, param)
        {
        }

        /// <summary>
        /// Creates a line to be used in renderable scene.
        /// </summary>
        public R3DLine(Point3 start, Point3 end, int width, LPattern linePattern, IRenderableParams param) : this(start,
            end, width, linePattern, LCap.Flat, LCap.Flat, param)
        {
        }

        public R3DLine(Point3 start, Point3 end, int width, LPattern linePattern, LCap caps, IRenderableParams param)
            : this(start, end, width, linePattern, caps, caps, param)
        {
        }

        /// <summary>
        /// The serialized fields keep the construction values, and the geometry receives the same
        /// start, end and width.
        /// </summary>
        public R3DLine(Point3 start, Point3 end, int width, LPattern linePattern, LCap startCap, LCap endCap,
            IRenderableParams param)
            : base(param)
        {
            _origin = start;
            _size = new Vector3(start, end);
            _width = width;
            _pattern = linePattern;
            _startCap = startCap;
            _endCap = endCap;

            _ContentType = GRAPH_TYPE.LINE;
            _geometry.Start = start;
            _geometry.End = end;
            _geometry.Width = width;
        }

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_line;

        /// <summary>
        /// A zero-length placeholder is created only when no geometry exists yet, so repeated calls
        /// return the same object.
        /// </summary>
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
                _geometry = new Line3DGeometry(Point3.Zero, Point3.Zero);
            yield return _geometry;
        }

        private Line3DGeometry _geometry;

        /// <summary>
        /// Keeps a geometry that is already set, and otherwise takes the first Line3DGeometry of
        /// the scene node.
        /// </summary>
        protected override void SetUpGeometries()
        {
            if (_geometry != null)
                return;
            _geometry =
                _SceneNode.Geometries.OfType<Line3DGeometry>().FirstOrDefault();
        }

        public Point3 StartPoint
        {
            get => _geometry.Start;
            set => _geometry.Start = value;
        }

        public Point3 EndPoint
        {
            get => _geometry.End;
            set => _geometry.End = value;
        }

        public int WidthPx
        {
            get => (int) _geometry.Width;
            set => _geometry.Width = value;
        }

        public LPattern LinePattern
        {
            get => _pattern;
            set => _pattern = value;
        }

        /// <summary>
        /// Measured between the untransformed geometry points. The setter keeps the start and the
        /// direction: from (0,0,0) to (3,4,0), a length of 10 gives the direction (0.6,0.8,0) and a
        /// new end at (6,8,0).
        /// </summary>
        public float Length
        {
            get => Math3D.Distance(StartPoint, EndPoint);
            set
            {
                var vector = _geometry.AsVector;
                vector = vector.ToNormalized();
                EndPoint = vector.ToPoint3() * value + StartPoint;
            }
        }

        /// <summary>
        /// Unlike Length, the result is transformed by the scene node's net matrix.
        /// </summary>
        public Vector3 AsVector()
        {
            return _geometry.AsVector.GetTransformed(_SceneNode.NetMatrix);
        }

        public Vector3 ManipulatorOrigin => (Vector3) (_SceneNode.NetMatrix * _geometry.MiddlePoint);
    }
}
