/*
 * Measures how far a mouse position lies from meta geometries once they are placed by a provider
 * matrix, for picking the nearest one. The untyped overload dispatches on runtime type to per-type
 * extension methods. Lines use segment distance; arcs first test whether the mouse falls within
 * the angular span; circles compare the distance to the center against the distance to the nearest
 * rim point; points and coordinate systems use plain point distance. Each method transforms the
 * geometry, not the mouse, so mousePt must already be in the matrix's target space.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System;
    using System.Linq;
    using MathLib;
    using MathLib.Extensions;
    using MathLib.Utils;

    public static class MetaGeomUtil
    {
        private const float FullRotation = 6.2831855f;

        public static float GetDistanceFrom(IMetaGeometry mg, Matrix4 providerMatrix, Point3 mousePt)
        {
            var ml = mg as MetaLine;
            if (ml != null) return ml.GetDistanceFrom(providerMatrix, mousePt);
            var ma = mg as MetaArc;
            if (ma != null) return ma.GetDistanceFrom(providerMatrix, mousePt);
            var mc = mg as MetaCircle;
            if (mc != null) return mc.GetDistanceFrom(providerMatrix, mousePt);
            var mp = mg as MetaPoint;
            if (mp != null) return mp.GetDistanceFrom(providerMatrix, mousePt);
            var mcs = mg as MetaCoordSystem;
            if (mcs != null) return mcs.GetDistanceFrom(providerMatrix, mousePt);
            // Unknown types get positive infinity so they lose any nearest-distance comparison.
            return float.PositiveInfinity;
        }

        public static float GetDistanceFrom(this MetaLine ml, Matrix4 providerMatrix, Point3 mousePt)
        {
            var pA = providerMatrix * ml.A;
            var pB = providerMatrix * ml.B;
            var vAB = new Vector3(pA, pB);
            var vAM = new Vector3(pA, mousePt);
            var vBM = new Vector3(pB, mousePt);
            // True when the mouse projects strictly between the endpoints. Example: A (0,0,0), B
            // (2,0,0) and mouse (1,1,0) give dot products 2 and -2, so the perpendicular distance
            // 1 is used. Mouse (3,1,0) gives a positive second product and falls back to the
            // nearer endpoint, B, at about 1.41.
            var isInLineWedge = vAM.DotProduct(vAB) > 0f && vBM.DotProduct(vAB) < 0f;
            return isInLineWedge
                ? Math3D.GetPointToLineDistance(mousePt, pA, pB)
                : MathUtils.Min(Math3D.Distance(mousePt, pA), Math3D.Distance(mousePt, pB));
        }

        public static float GetDistanceFrom(this MetaArc ma, Matrix4 providerMatrix, Point3 mousePt)
        {
            bool inWedge;
            Vector3 vCMouse;
            Point3 pointOnCurve;

            // The out values are discarded; only the distance is returned.
            return GetDistanceFrom(ma, providerMatrix, mousePt, out inWedge, out vCMouse, out pointOnCurve);
        }

        public static float GetDistanceFrom(this MetaArc ma, Matrix4 providerMatrix, Point3 mousePt, out bool isInWedge, out Vector3 vCMouse, out Point3 elPoint)
        {
            elPoint = Point3.Invalid;
            var pC = providerMatrix * ma.Center;
            var pMajorEnd = providerMatrix * (ma.Center + ma.Major);
            vCMouse = new Vector3(pC, mousePt);
            #region Elliptical Arc
            // Ellipses and partial arcs take the angular path; full circles with equal radii go to
            // MetaCircle below.
            if (!ma.IsCircle)
            {
                var initPlane = new Plane(pC, ma.Normal.GetTransformed(providerMatrix));
                Math3D.IsPointInPlane(initPlane, mousePt, 1e-05f);
                
                // The mouse is projected onto the arc's transformed plane so that its angle is
                // measured within that plane.
                var pmMouse = Math3D.ProjectPointToPlane(mousePt, initPlane);
                var vCpMouse = new Vector3(pC, pmMouse);

                var startAngle = ma.Start;
                var endAngle = ma.End;
                // When the span wraps past zero, the end is moved up a full turn. Example: Start
                // 4.71 and End 1.57 give an end of 7.85; a mouse angle of 0.5 is below Start, is
                // raised to 6.78 below, and lies inside 4.71 to 7.85.
                var trigonAni = startAngle < endAngle;
                if (!trigonAni)
                    endAngle += FullRotation;

                var normal = ma.Major.ToNormalized();
                normal = normal.CrossProduct(ma.Minor.ToNormalized());
                normal = normal.GetTransformed(providerMatrix);
                normal.Normalize();

                // Angle from the transformed major axis to the projected mouse about the
                // transformed normal. It is wrapped to 0 to 2pi, then lifted a turn when below
                // Start so it can be compared with the shifted range.
                var angleOfCurrentPoint = Math3D.GetAngle(new Vector3(pC, pMajorEnd), vCpMouse, normal);
                angleOfCurrentPoint = AngleUtils.AngleWrapTo2Pi(angleOfCurrentPoint);
                if (angleOfCurrentPoint < startAngle)
                    angleOfCurrentPoint += FullRotation;
                isInWedge = trigonAni
                    ? angleOfCurrentPoint >= startAngle && angleOfCurrentPoint <= endAngle
                    : angleOfCurrentPoint >= startAngle && angleOfCurrentPoint <= endAngle;
                // Outside the span, the distance to the center is returned and elPoint stays
                // Point3.Invalid.
                if (!isInWedge)
                    return vCMouse.Length;
                // find intersection point
                var theOne = Math2D.GenerateEllipticalArcPoints3D(ma.Center, ma.Minor, ma.Major, angleOfCurrentPoint, angleOfCurrentPoint, 1).First();
                elPoint = providerMatrix * theOne;
                return MathUtils.Min(vCMouse.Length, Math3D.Distance(mousePt, elPoint));
            }
            #endregion
            #region Circle
            // Full-circle case: the distance is the circle's, the wedge test always passes, and
            // elPoint lies along the center-to-mouse direction at the transformed radius.
            var metaCircle = new MetaCircle(ma.Center, ma.Normal, ma.MajorRadius);
            var distance = metaCircle.GetDistanceFrom(providerMatrix, mousePt);
            isInWedge = true;
            elPoint = pC + vCMouse.ToNormalized() * Math3D.ComputeTransformedRadius(metaCircle.Radius, providerMatrix);
            return distance;
            #endregion
        }

        public static float GetDistanceFrom(this MetaCircle mc, Matrix4 providerMatrix, Point3 mousePt)
        {
            bool closerToCenter;
            return GetDistanceFrom(mc, providerMatrix, mousePt, out closerToCenter);
        }

        public static float GetDistanceFrom(this MetaCircle mc, Matrix4 providerMatrix, Point3 mousePt, out bool closerToCenter)
        {
            // The radius is scaled by the matrix through ComputeTransformedRadius before use.
            var transRadius = Math3D.ComputeTransformedRadius(mc.Radius, providerMatrix);
            var pC = providerMatrix * mc.Center;
            var plane = new Plane(pC, mc.Normal.GetTransformed(providerMatrix));
            // Projecting the mouse onto the circle's plane and scaling the center-to-projection
            // direction to the radius gives the nearest rim point. Example: center at the origin,
            // radius 1, normal +Z, mouse (3,0,2) projects to (3,0,0), so the rim point is (1,0,0);
            // that gives about 2.83 to the rim against 3.61 to the center.
            var pC_projected = Math3D.ProjectPointToPlane(mousePt, plane);
            var vCPm = new Vector3(pC, pC_projected);
            vCPm = transRadius * vCPm.ToNormalized();
            var pC_transradiusProjected = vCPm.ToPoint3() + pC;
            var distToCenter = Math3D.Distance(mousePt, pC);
            var distToRadius = Math3D.Distance(mousePt, pC_transradiusProjected);
            // The smaller distance wins, and closerToCenter reports which of the two it was.
            closerToCenter = distToCenter < distToRadius;
            return closerToCenter ? distToCenter : distToRadius;
        }

        public static float GetDistanceFrom(this MetaPoint mp, Matrix4 providerMatrix, Point3 mousePt)
        {
            // The point is transformed and compared by straight-line distance.
            return Math3D.Distance(mousePt, providerMatrix * mp.Point);
        }

        public static float GetDistanceFrom(this MetaCoordSystem mcs, Matrix4 providerMatrix, Point3 mousePt)
        {
            // Point is always the origin, so this measures the distance to the transformed origin.
            return Math3D.Distance(mousePt, providerMatrix * mcs.Point);
        }
    }
}
