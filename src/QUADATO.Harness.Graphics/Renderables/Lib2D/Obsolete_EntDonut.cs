/*
 * Represents a donut as two circular arcs, serialized under "a1" and "a2", built from two points
 * and two bulge values: the first arc runs from Point1 to Point2 and the second from Point2 back
 * to Point1. Create, FlipPoints and TransformBy apply the same step to both arcs. ToGeometry
 * passes both arcs to a polyline geometry with an empty point list, and ToNURBSParams joins the
 * first curve of each arc into one. ComputeArc and ComputeArcD turn a chord and a bulge into
 * center, radius and a start/end range given as fractions of a turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using Point3 = QUADATO.Harness.MathLib.Point3;
using Point3List = QUADATO.Harness.MathLib.Lists.Point3List;
using Vector3 = QUADATO.Harness.MathLib.Vector3;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{

    [Serializable]
    [SerializedClass("e_donut")]
    public class Obsolete_EntDonut : BaseEntity, INURBSConvertible
    {
        [Serialized("a1")]  
        private MathLib.DataHolders.ArcVals _arc1;

        [Serialized("a2")]
        private MathLib.DataHolders.ArcVals _arc2;

        /// <summary>
        /// Both arcs stay null until the point-and-bulge constructor or deserialization fills them.
        /// </summary>
        public Obsolete_EntDonut()
        {
            _type=EntityType.Donut;
        }

        public Obsolete_EntDonut(Point2 Point1,Point2 Point2,float ArcLength1,float ArcLength2):this()
        {

            _arc1 = ComputeArc((Point3)Point1,(Point3)Point2,ArcLength1);
            // The points are swapped so the second arc starts where the first one ends.
            _arc2 = ComputeArc((Point3)Point2,(Point3)Point1,ArcLength2);
        }

        public override void Create()
        {
            // Each circular arc is drawn as an elliptical arc whose major and minor axes are
            // Radius along +X and +Y.
            GraphicsLibrary.Instance.InsertEllipticalArc(_arc1.Center,_arc1.Center+new Point3(_arc1.Radius,0,0),_arc1.Center+new Point3(0,_arc1.Radius,0),_arc1.Start,_arc1.End);
            GraphicsLibrary.Instance.InsertEllipticalArc(_arc2.Center,_arc2.Center+new Point3(_arc2.Radius,0,0),_arc2.Center+new Point3(0,_arc2.Radius,0),_arc2.Start,_arc2.End);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            if (flip == FlipMethod.Horizontal)
            {

                _arc1.FlipPointsHorizontal(center);
                _arc2.FlipPointsHorizontal(center);

            }
            else
            {
                _arc1.FlipPointsVertical(center);
                _arc2.FlipPointsVertical(center);
            }
        }

        /// <summary>
        /// Bulges in OrthoDesigner starts and end at tip of the line segment 
        /// </summary>
        public static MathLib.DataHolders.ArcVals ComputeArc(Point3 p1, Point3 p2, float bulge)
        {
            MathLib.DataHolders.ArcVals arc = new MathLib.DataHolders.ArcVals();
            p1.z = p2.z = 0;
            // a is 2π minus the included angle 4·|atan(bulge)|; bulge 1 gives atan = π/4, so a =
            // π.
            float a = 2 * (float)Math.PI - 4 * MathUtils.Abs(MathUtils.ATan(bulge));
            Vector3 d  =  new Vector3(p1, p2);
            // From the chord relation c² = 2r²(1 − cos θ); with bulge 1, cos π = −1, so the radius
            // is half the chord. Bulge 0 makes a = 2π and the denominator zero, so the radius
            // becomes infinite.
            arc.Radius = d.Length / MathUtils.Sqrt(2 * (1 - MathUtils.Cos(a)));
            // arc.Center  takes p1 as a reference
            Vector3 arc1 = Matrix4.FromRotation(Vector3.UnitZ * ((a > 2 * (float)Math.PI ? 1 : -1) * Math.Sign(bulge) * ((float)Math.PI / 2 - a / 2))) * d.ToNormalized() * arc.Radius;
            arc.Center = p1 + arc1.ToPoint3();
            
            // Start is the Z rotation carrying +X onto the center-to-p1 vector, as a fraction of a
            // turn; adding 1 before % 1 wraps negatives, so −0.25 becomes 0.75.
            arc.Start = (Matrix4.FromRotation(Vector3.UnitX, -arc1).Rotation.Z / (2 * (float)Math.PI) + 1) % 1;
            // atan(bulge)/(π/2) is the sweep as a fraction of a turn; bulge 1 adds 0.5, a half
            // circle.
            arc.End = (arc.Start + (float)Math.Atan(bulge) / ((float)Math.PI / 2) + 1 ) % 1 ;
            // A negative bulge gives a negative sweep, so the ends are swapped and the stored
            // range still runs from Start to End.
            if (bulge < 0)
            {
                float swap = arc.Start;
                arc.Start = arc.End;
                arc.End = swap;
            }

            return arc;

        }

        /// <summary>
        /// Same construction as ComputeArc, but the angle, radius and direction are computed in
        /// double before being cast to float.
        /// </summary>
        public static MathLib.DataHolders.ArcVals ComputeArcD(Point3 p1,Point3 p2,double bulge)
        {
            MathLib.DataHolders.ArcVals arc = new MathLib.DataHolders.ArcVals();
            p1.z=p2.z=0;
            double a = 2 * Math.PI - 4 * Math.Abs(Math.Atan(bulge));
			Vector3 chord = new Vector3(p1, p2);
			arc.Radius =(float) (chord.Length / Math.Sqrt(2 * (1 - Math.Cos(a))));

			int direction = (a > 2 * (float)Math.PI ? 1 : -1) * Math.Sign(bulge);

			Vector3 centerOffset = Matrix4.FromRotation(Vector3.UnitZ * (float)(direction * (Math.PI / 2 - a / 2))) * chord.ToNormalized() * arc.Radius;

			arc.Center = p1 + centerOffset.ToPoint3();
			arc.Start = (Matrix4.FromRotation(Vector3.UnitX, -centerOffset).Rotation.Z / (2 * (float)Math.PI) + 1) % 1;
			arc.End = (arc.Start + (float)Math.Atan(bulge) / ((float)Math.PI / 2) + 1) % 1;


            if (bulge < 0)
            {
                float swap = arc.Start;
                arc.Start = arc.End;
                arc.End = swap;
            }

            return arc;
        }


        public override MathLib.Lists.Point3List CreateKeyPoints()
        {
            // Only the first arc's center is returned as a key point.
            return new Point3List(new []{_arc1.Center});
        }

        public override void TransformBy(Matrix4 m)
        {
            _arc1?.TransformBy(m);
            _arc2?.TransformBy(m);
        }


        public override Geometry ToGeometry(Common.IImportedVectorSubSymbol rnd)
        {
            // The point list stays empty; the outline comes only from the two arcs, with the width
            // taken from GetLineWeight.
            Point3ListList ptl = new Point3ListList();
            ArcValList arc = new ArcValList();
            arc.Add(_arc1);
            arc.Add(_arc2);
            float width = GetLineWeight(rnd);

            //Create geometry in wcs coordinates, must be transformed to crs by flate geometry
            return new LWPolyLineFlatGeometryZoomable(ptl,arc, width);
        }

        /// <summary>
        /// Takes only the first curve from each arc. When both exist, the second is appended to the
        /// first and the first is returned; otherwise whichever one exists is returned, or an empty
        /// parameter set when neither does.
        /// </summary>
        public IEnumerable<NurbsCurveParameters> ToNURBSParams()
        {
            NurbsCurveParameters np1 = _arc1.ToNURBSParams().FirstOrDefault();
            NurbsCurveParameters np2 = _arc2.ToNURBSParams().FirstOrDefault();

            if (np1 != null && np2 != null)
            {
                np1.Concatenate(np2);
                return np1.Enumerate();
            }
            else
                return (np1 ?? np2 ?? new NurbsCurveParameters()).Enumerate();
        }
    }
}
