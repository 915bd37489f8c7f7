/*
 * A linear dimension entity that keeps two measured points, a text position, a value string and an
 * orientation, and turns them into drawing output in three ways. Create computes the dimension
 * geometry from those fields, places the text at the computed angle through the shared
 * GraphicsLibrary, then draws line segments from the computed points. ToGeometry and ToRenderable
 * instead pass the same fields to a zoomable geometry type and a renderable dimension type.
 * ComputeTextRotation runs the coordinate helper only to get its angle.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using static QUADATO.Harness.MathLib.Utils.Dimensions;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("e_dimoth")]
    public class EntDimLine : EntDimBase
    {
        [Serialized("ori")]
        protected DimOrientation _orient;
        
        public EntDimLine()
        {            
        }
        public EntDimLine(Point3 p1, Point3 p2, Point3 location, string value, DimOrientation orientation, FlexFont font)
            : base(p1, p2, location, value, font)
        {
            // Marks the entity as a linear dimension; the parameterless constructor leaves the
            // type to be set elsewhere.
            _type = EntityType.DimLine;
            _orient = orientation;
        }

        public override float ComputeTextRotation()
        {
            var dimpt1 = Point3.Invalid;
            var p1 = 0f;
            var p2 = 0f;
            var p3 = 0f;
            var p4 = 0f;
            var alignment1 = TxtHLocation.Left;
            var alignment2 = TxtVLocation.Below;
            // Only the angle written to p1 is returned; the point, alignments and the other three
            // values are discarded.
            MathLib.Utils.Dimensions.ComputeDimensionCoordinates(_p1, _p2, _tpos, _orient, ref dimpt1, ref alignment1, ref alignment2, 
                    ref p1, new Vector3(1.0f, 1.0f, 0.0f), ref p2, ref p3, ref p4);
            return p1;
        }
        public override void Create()
        {
            var angle1 = 0f;
            var alignment1 = TxtHLocation.Left;
            var alignment2 = TxtVLocation.Below;
            // The returned list holds segment endpoints in pairs, while the text angle and both
            // alignments come back through the ref arguments.
            var points = MathLib.Utils.Dimensions.ComputeDimensionCoordinates(_p1, _p2, _tpos, new Vector3(0.01f, 0.01f, 0.01f),
                _orient, ref alignment1, ref alignment2, ref angle1);
            
            GraphicsLibrary.Instance.SetTextAlignment(TxtHLocation.Left, TxtVLocation.Below);
            // Windows line breaks are reduced to single LF before the text is inserted, so
            // multi-line values split the same way on every platform.
            GraphicsLibrary.Instance.InsertAdjustedText(new[] {_tpos}, new[] {_value.Replace("\r\n", "\n")}, Font, angle1, alignment1, alignment2, true, true);
            GraphicsLibrary.Instance.SetTextPath(Parent, new Vector3(MathUtils.Cos(angle1), MathUtils.Sin(angle1), 0.0f));
            // Steps two points at a time, so 5 points give segments 0-1 and 2-3 and the unpaired
            // last point is dropped.
            for (var j = 0; j < points.Count - 1; j += 2)
            {
                GraphicsLibrary.Instance.InsertLine(points[j], points[j + 1]);
            }
        }
        public override void TransformBy(Matrix4 m)
        {
            base.TransformBy(m);
        }
        public override Geometrics.Geometries.Base.Geometry ToGeometry(IImportedVectorSubSymbol rnd)
        {
            // The line width comes from the given sub-symbol through GetLineWeight, not from this
            // entity's own fields.
            var width = GetLineWeight(rnd);
            return new Geometrics.Geometries.Flat.DimensionLinearZoomable(_p1, _p2, _value, _tpos, _orient, width);
        }       
        public override IRenderable ToRenderable()
        {
            return new R2DDimension(_p1, _p2, _tpos, _orient, true, _value, TextBrackets.None, Font, true);
        }
    }
}
