/*
 * Stores a straight segment as a start and an end point and maps it to the graphics layer in three
 * ways. Create inserts it into the GraphicsLibrary singleton. ToGeometry builds a zoomable flat
 * line, but only for an R3DImportedVectorSubSymbolGraphics renderer. ToRenderable builds an
 * R2DLine, with an overload that attaches a matrix transform. FlipPoints and TransformBy rewrite
 * both points together.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Workdesk;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using System;
using System.Text;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// The line entity.
    /// </summary>
    [Serializable, SerializedClass("e_line")]
    public class EntLine : BaseEntity
    {
        
        [Serialized("s")]
        protected MathLib.Point3 _start;
        [Serialized("e")]
        protected MathLib.Point3 _end;

        public EntLine()
        {
            _type = EntityType.Line;
        }

        public EntLine(Point3 StartPoint, Point3 EndPoint) : this()
        {
            _start = StartPoint;
            _end = EndPoint;
        }

        public override void Create() => GraphicsLibrary.Instance.InsertLine(_start, _end);
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // Both points are packed into one array so that a single Utils.FlipPoints call flips
            // them about the same center.
            var p = new Point3[] { _start, _end };
            Utils.FlipPoints(flip, center, p);
            _start = p[0]; _end = p[1];
        }

        public override Point3List CreateKeyPoints() => new Point3List(new Point3[] { _start, _end });
        protected override string GetEntityDebugInfo() => "A = {0}, B = {1}".FormatMe(_start.ToString(), _end.ToString());
        public override void TransformBy(Matrix4 m)
        {
            _start = m * _start;
            _end = m * _end;
        }
        /// <summary>
        /// Any other renderer type yields null. The line width comes from the renderer's Width, not
        /// from GetLineWeight.
        /// </summary>
        public override Geometry ToGeometry(IImportedVectorSubSymbol r)
        {
            FlatGeometry geo = null;
            if (r is R3DImportedVectorSubSymbolGraphics sr)
            {
                float w = sr.Width;
                geo = new LineFlatGeometryZoomable(_start, _end, w);
            }
            return geo;
        }
        public override string ToDebugString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Text");
            sb.Append("Start [").Append(_start.ToString()).Append("] :: End [").Append(_end.ToString()).Append("]");
            return sb.ToString();
        }

        public override Common.IRenderable ToRenderable()
        {
            var lin = new R2DLine(_start, _end, true);
            return lin;
        }

        /// <summary>
        /// The stored points stay untransformed; the matrix is carried separately as a
        /// Matrix4Transform on the returned line.
        /// </summary>
        public virtual R2DLine ToRenderable(Matrix4 transform)
        {
            var ilin = this.ToRenderable() as R2DLine;
            ilin.StartPoint = _start;
            ilin.EndPoint = _end;
            ilin.Transform = new Matrix4Transform(transform);
            return ilin;
        }
    }
}
