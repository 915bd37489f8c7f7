/*
 * Holds a hatch fill made of polygons, optional elliptical arcs and circular arcs, plus a fill
 * style, all stored in serialized fields. Create sends the geometry to the graphics library: all
 * polygons go into one shell call, and each arc goes in as an elliptical arc. FlipPoints and
 * TransformBy change the stored geometry, so later calls to Create, ToRenderable or ToGeometries
 * see the changed shapes. ToRenderable builds closed filled polygons, and ToGeometries yields one
 * outline geometry per shape.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    using MathLib.Utils;

    /// <summary>
    /// This entity is constructed of a group of polygons (<see cref="MathLib.Lists.Point3ListList"/>), a group of ellipses and a group of arcs.
    /// Polygons whose indices are listed as negative are passed with a negative vertex count.
    /// </summary>
    [Serializable, SerializedClass("e_fill")]
    public class EntFill : BaseEntity
    {
        /// <summary>
        /// Fill style given to every polygon that ToRenderable builds; it is readonly, so only a
        /// constructor sets it.
        /// </summary>
        [Serialized("ffill")]
        readonly FlexFill _fill;
        [Serialized("pols")]
        Point3ListList _polygons;
        /// <summary>
        /// Indices into _polygons whose vertex count Create passes as negative.
        /// </summary>
        [Serialized("npols")]
        private List<int> _negativePolygons;
        /// <summary>
        /// Elliptical arcs; this stays null when the constructor without an ellipse argument is
        /// used.
        /// </summary>
        [Serialized("ells")]
        ElArcValList _ells;
        [Serialized("arcvl")]
        ArcValList _arcvl;

        public EntFill()
        {
            // The empty list lets Create call Contains even when a constructor does not supply
            // outermost polygons.
            _type = EntityType.Hatch;
            _negativePolygons = new List<int>();
        }

        /// <summary>
        /// Passes empty ellipse and arc lists, so this entity holds only polygons.
        /// </summary>
        public EntFill(Point3ListList polygons, FlexFill fillStyle) : this(polygons, new ElArcValList(), new ArcValList(), fillStyle) { }
        public EntFill(Point3ListList polygons, ElArcValList ellipses, ArcValList arcValList, FlexFill fillStyle) : this()
        {
            _polygons = polygons;
            _ells = ellipses;
            _fill = fillStyle;
            _arcvl = arcValList;
        }

        /// <summary>
        /// _ells stays null here, so code that reads it must check for null.
        /// </summary>
        public EntFill(Point3ListList polygons, List<int> outermostPolygons, ArcValList arcValList, FlexFill fillStyle) : this()
        {
            _negativePolygons = outermostPolygons;
            _polygons = polygons;
            _fill = fillStyle;
            _arcvl = arcValList;
        }

        public EntFill(MathLib.Lists.Point3ListList polygons, List<int> outermostPolygons, ElArcValList ellipses, ArcValList arcValList, FlexFill fillStyle) : this()
        {
            _polygons = polygons;
            _negativePolygons = outermostPolygons;
            _ells = ellipses;
            _fill = fillStyle;
            _arcvl = arcValList;
        }

        public FlexFill FillStyle => _fill;
        
        public override void Create()
        {
            if (_polygons.Count() > 0)
            {
                // lpts holds, for each polygon, its signed vertex count followed by that polygon's
                // indices into the combined pts array.
                List<int> lpts = new List<int>();
                List<Point3> pts = new List<Point3>();
                for (int i = 0; i < _polygons.Count; i++)
                {
                    var p = _polygons[i];
                    // For example, polygons of 3 and 4 points, with index 1 marked negative, give
                    // lpts [3,0,1,2,-4,3,4,5,6].
                    lpts.Add(p.Count * (_negativePolygons.Contains(i) ? -1 : 1));
                    // Indices start at the current pts.Count, so they point into the combined
                    // array; this must run before AddRange grows pts.
                    for (int j = pts.Count; j < p.Count + pts.Count; j++) lpts.Add(j);
                    pts.AddRange(p);
                }
                GraphicsLibrary.Instance.InsertShell(pts.ToArray(), lpts.ToArray());
            }
            // Each ellipse is passed as its center, the end of its major axis, the end of its
            // minor axis, and its start and end values.
            if (_ells != null)
                foreach (var el in _ells)
                    GraphicsLibrary.Instance.InsertEllipticalArc(el.Center, el.Center + el.MajorOffset.ToPoint3(), el.Center + el.MinorOffset.ToPoint3(), el.Start, el.End);

            // A circular arc is passed as an ellipse whose two axes both have length Radius, along
            // X and along Y.
            if (_arcvl != null)
                foreach (var r in _arcvl)
                    GraphicsLibrary.Instance.InsertEllipticalArc(r.Center, r.Center + new Point3(r.Radius, 0, 0), r.Center + new Point3(0, r.Radius, 0), r.Start, r.End);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // Polygons are flipped as arrays and the list is replaced, while ellipses and arcs are
            // flipped in place by their own methods.
            var l = new Point3ListList();
            foreach (var item in _polygons.EmptyIfNull())
            {
                var p = item.ToArray();
                Utils.FlipPoints(flip, center, p);
                l.Add(new Point3List(p));
            }
            _polygons = l;
            foreach (var item in _ells.EmptyIfNull())
            {
                // Any flip other than Horizontal is applied as vertical.
                if (flip == FlipMethod.Horizontal) item.FlipPointsHorizontal(center);
                else item.FlipPointsVertical(center);
            }

            foreach (var item in _arcvl.EmptyIfNull())
            {
                if (flip == FlipMethod.Horizontal) item.FlipPointsHorizontal(center);
                else item.FlipPointsVertical(center);
            }
        }
        /// <summary>
        /// Only polygon vertices become key points; ellipses and arcs add none.
        /// </summary>
        public override Point3List CreateKeyPoints()
        {
            var l = new Point3List();
            foreach (var item in _polygons)
            {
                l.AddRange(item);
            }
            return l;
        }

        protected override string GetEntityDebugInfo() => "{0} Polygons, {1} Ellipses, {2} Arcs".FormatMe(_polygons.Count, _ells?.Count ?? 0, _arcvl.Count);

        public override void TransformBy(Matrix4 m)
        {
            _arcvl.TransformBy(m);
            _ells?.TransformBy(m);
            // Polygons are replaced by the transformed copy, while arcs and ellipses are
            // transformed in place.
            _polygons = _polygons.Transform(m);
        }

        /// <summary>
        /// This returns no single geometry; ToGeometries yields one geometry per shape.
        /// </summary>
        public override Geometry ToGeometry(IImportedVectorSubSymbol rnd) => null;

        /// <summary>
        /// Only the polygons and their vertices are written out.
        /// </summary>
        public override string ToDebugString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Fill");
            sb.Append("Polygons. Count = ").AppendLine(_polygons.Count.ToString());
            foreach (var poly in _polygons)
            {
                sb.Append("Polygon. Vertices count = ").AppendLine(poly.Count.ToString());
                foreach (var item in poly)
                {
                    sb.Append("[").Append(item.ToString()).AppendLine("]");
                }
            }
            return sb.ToString();
        }
        public override IRenderable ToRenderable()
        {
            R2DGroup grp = new R2DGroup();
            foreach (var item in _polygons)
            {
                // Polygons with fewer than two points are skipped, and ellipses and arcs are not
                // drawn here.
                if (item.Count > 1)
                {
                    // An open ring is closed by appending its first point to the stored list
                    // itself, so a 4-point square becomes 5 points and stays closed on later
                    // calls.
                    if ((item[0]) != item[item.Count - 1])
                        item.Add(item[0]);
                    var rpol = new R2DPolygon(item, true);
                    rpol.Fill = FillStyle;
                    grp.Add(rpol);
                }
            }
            return grp;
        }
        public override IEnumerable<Geometry> ToGeometries(IImportedVectorSubSymbol rnd)
        {
            // The line weight is computed once and shared by every yielded geometry.
            float lw = GetLineWeight(rnd);
            foreach (var ptList in _polygons)
                yield return new PolygonGeometryZoomable(ptList, lw);
            // Arcs are turned into point lists by Math2D before they are wrapped.
            foreach (var eapv in _ells.EmptyIfNull())
                yield return new PolygonGeometryZoomable(Math2D.GenerateEllipticalArcPoints(eapv), lw);
            foreach (var eapv in _arcvl)
                yield return new PolygonGeometryZoomable(Math2D.GenerateArcPoints(eapv), lw);
        }
    }
}
