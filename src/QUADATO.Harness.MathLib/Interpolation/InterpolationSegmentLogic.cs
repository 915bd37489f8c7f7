namespace QUADATO.Harness.MathLib.Interpolation
{
    /// <summary>
    /// Decides how the polycylinder segment from p1 to p2 is made. Without rounded corners it
    /// is one Catmull-Rom piece through p1 and p2. With a rounded corner at p1 the first part is
    /// that arc and the second part runs from the arc end on to p2 (or to the arc start at p2).
    /// With a rounded corner at p2 only, a Catmull-Rom piece from p1 to the middle is followed by
    /// a straight piece to the arc start at p2 (that arc is made by the next segment).
    /// </summary>
    public class InterpolationSegmentLogic
    {
        /// <summary>Works out the parts of the segment p1-p2 (p0 and p3 are its neighbours).</summary>
        public InterpolationSegmentLogic(PolycylinderPoint p0, PolycylinderControlPoint p1, PolycylinderControlPoint p2, PolycylinderPoint p3, bool forceMiddlePoint = false)
        {
            ForceMiddlePoint = forceMiddlePoint;
            Point3 a0 = p0;
            Point3 a1 = p1;
            Point3 a2 = p2;
            Point3 a3 = p3;

            RoundedCornersSegmentParameters c1 = p1.IsRounded ? new RoundedCornersSegmentParameters(a0, a1, a2, p1.BendRadius) : null;
            if (c1 != null && !c1.HasArc)
            {
                c1 = null;
            }
            RoundedCornersSegmentParameters c2 = p2.IsRounded ? new RoundedCornersSegmentParameters(a1, a2, a3, p2.BendRadius) : null;
            if (c2 != null && !c2.HasArc)
            {
                c2 = null;
            }
            if (c1 != null)
            {
                p1.RealRadius = c1.Radius;
            }

            if (c1 == null && c2 == null)
            {
                InterpolateCatmullRomOnePiece = true;
                PointsOnePiece = new[] { a0, a1, a2, a3 };
                return;
            }

            Point3 end = c2 != null ? c2.ArcStart : a2;
            if (c1 != null)
            {
                FirstPartIsCatmull = false;
                FirstPartRoundedCornerParameters = c1;
                PointsFirstPart = new[] { a0, a1, a2, a3 };
                SecondPartIsCatmull = true;
                PointsSecondPart = new[] { a1, c1.ArcEnd, end, c2 != null ? a2 : a3 };
            }
            else
            {
                Point3 middle = (a1 + end) * 0.5f;
                FirstPartIsCatmull = true;
                PointsFirstPart = new[] { a0, a1, middle, end };
                SecondPartIsCatmull = true;
                PointsSecondPart = new[] { a1, middle, end, a2 };
            }
        }

        /// <summary>True when the whole segment is one Catmull-Rom piece (<see cref="PointsOnePiece"/>).</summary>
        public bool InterpolateCatmullRomOnePiece { get; private set; }

        /// <summary>True when the whole segment must hold its middle point.</summary>
        public bool ForceMiddlePoint { get; private set; }

        /// <summary>The four Catmull-Rom points of the one-piece segment.</summary>
        public Point3[] PointsOnePiece { get; private set; }

        /// <summary>True when the first part is a Catmull-Rom piece between PointsFirstPart[1] and [2].</summary>
        public bool FirstPartIsCatmull { get; private set; }

        /// <summary>True when the second part is a Catmull-Rom piece between PointsSecondPart[1] and [2].</summary>
        public bool SecondPartIsCatmull { get; private set; }

        /// <summary>Points of the first part (for an arc, [1] is the corner).</summary>
        public Point3[] PointsFirstPart { get; private set; }

        /// <summary>Points of the second part (for an arc, [1] is the corner).</summary>
        public Point3[] PointsSecondPart { get; private set; }

        /// <summary>The arc of the first part (null for a Catmull-Rom part).</summary>
        public RoundedCornersSegmentParameters FirstPartRoundedCornerParameters { get; private set; }

        /// <summary>The arc of the second part (null for a Catmull-Rom part).</summary>
        public RoundedCornersSegmentParameters SecondPartRoundedCornerParameters { get; private set; }
    }
}
