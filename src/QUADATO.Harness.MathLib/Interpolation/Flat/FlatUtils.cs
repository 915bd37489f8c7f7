namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Helpers for the orientation of flat cables at their points.
    /// </summary>
    public static class FlatUtils
    {
        /// <summary>
        /// Computes the incoming and outgoing orientation at a point of the given kind from the
        /// directions of the incoming and outgoing segments. A fold turns the cable within the plane
        /// of its flat side (a single fold turns it over); any other point bends it around its
        /// width axis. The given orientations tell on which side the normal should stay.
        /// </summary>
        public static void ComputeOrientations(FoldType type, Vector3 dirIn, Vector3 dirOut, ref Vector3Pair orientationIn, ref Vector3Pair orientationOut)
        {
            // Both directions are normalized, so the cross product's length is the sine of the
            // angle between them.
            Vector3 dIn = dirIn.ToNormalized();
            Vector3 dOut = dirOut.ToNormalized();
            Vector3 oldNormal = orientationIn.Normal;
            Vector3 cross = dIn.CrossProduct(dOut);
            // Parallel or opposite directions give no plane of their own, so the normal is then
            // taken from the given incoming normal, or from UnitZ when that is not valid.
            bool parallel = cross.Length < 1e-6f;

            bool singleFold = type == FoldType.SingleFoldUp || type == FoldType.SingleFoldDown;
            bool doubleFold = type == FoldType.DoubleFoldUp || type == FoldType.DoubleFoldDown;

            if (singleFold || doubleFold)
            {
                Vector3 normal = parallel ? OrientedPoint.Orthogonalize(oldNormal.IsValid() ? oldNormal : Vector3.UnitZ, dIn) : cross.ToNormalized();
                // A cross product's sign depends on the turn direction; flipping keeps the normal
                // on the side of the given one.
                if (oldNormal.IsValid() && normal.DotProduct(oldNormal) < 0)
                {
                    normal = -normal;
                }
                orientationIn = new Vector3Pair(dIn, normal);
                // A single fold turns the cable over, so its outgoing normal is reversed; a double
                // fold keeps it.
                orientationOut = new Vector3Pair(dOut, singleFold ? -normal : normal);
                return;
            }

            Vector3 side;
            if (parallel)
            {
                Vector3 n = OrientedPoint.Orthogonalize(oldNormal.IsValid() ? oldNormal : Vector3.UnitZ, dIn);
                side = dIn.CrossProduct(n).ToNormalized();
            }
            else
            {
                side = cross.ToNormalized();
                // The side vector is the bend (width) axis; crossing it with a direction gives a
                // normal perpendicular to that direction.
                Vector3 n = side.CrossProduct(dIn);
                if (oldNormal.IsValid() && n.DotProduct(oldNormal) < 0)
                {
                    side = -side;
                }
            }
            // Both normals come from the same side vector, so the width axis is shared on both
            // sides of the point.
            orientationIn = new Vector3Pair(dIn, side.CrossProduct(dIn).ToNormalized());
            orientationOut = new Vector3Pair(dOut, side.CrossProduct(dOut).ToNormalized());
        }

        /// <summary>
        /// True when, at a fold, the outgoing part lies on the normal side of the incoming part
        /// (the turn from the incoming to the outgoing direction is counter-clockwise around the normal).
        /// </summary>
        public static bool GetFoldUpFromOrientations(Vector3Pair orientationIn, Vector3Pair orientationOut)
        {
            // Collinear directions give zero and count as a fold up.
            return orientationIn.Direction.CrossProduct(orientationOut.Direction).DotProduct(orientationIn.Normal) >= 0f;
        }
    }
}
