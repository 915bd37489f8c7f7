/*
 * Builds flat outline geometry for wires from centerline points: closed contour polygons, and
 * small quads laid as strips along a wire. CreateContourFromPoints takes the lock-aware path only
 * when at least one lock vector is given and none is zero, and the simple offset contour
 * otherwise. The lock-aware path turns the locked end of a two-point segment to follow its lock
 * vector, choosing among four shapes by the angle between wire and lock. Perpendiculars are built
 * in the XY plane with Z set to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers {
  public static class WirePolygonHelper {
    public static Point3[] CreateContourFromPoints(IEnumerable<Point3> points, float width) {
      // Passes no locks, so this overload always takes the simple contour.
      return CreateContourFromPoints(points, new Dictionary<int, Vector3>(), new Dictionary<int, float>(), width, 0.0f);
    }

    public static Point3[] CreateContourFromPoints(IEnumerable<Point3> points, IDictionary<int, Vector3> pointLockVector, IDictionary<int, float> pointObesity, float width, float length) {
      Point3[] result = null;
      if (pointLockVector.Count() > 0 && !pointLockVector.Where(plv => plv.Value.IsZero()).Any()) {
        var contourWithPointLock = CreateWithPointLock(points, pointLockVector, pointObesity, width, length);
        result = contourWithPointLock;
      } else {
        result = CreateSimple(points, width);
      }

      return result;
    }

    public static Point3[] CreateWithPointLock(IEnumerable<Point3> points, IDictionary<int, Vector3> pointLockVector, IDictionary<int, float> pointObesity, float width, float length) {
      return CreateWithPointLock(points, pointLockVector, pointObesity, width, length, out _, out _);
    }

    /// <summary>
    /// Create contour for wire polygon
    /// </summary>
    public static Point3[] CreateWithPointLock(IEnumerable<Point3> points, IDictionary<int, Vector3> pointLockVector, IDictionary<int, float> pointObesity, float width, float length, out Point3 stripStart, out Point3 stripEnd) {
      List<Point3> proccesedPoints = new List<Point3>();
      proccesedPoints.AddRange(points);

      List<Point3> polygonPoints = new List<Point3>();

      // get template settings
      int pointLockIndex = pointLockVector.ContainsKey(0) ? 0 : 1;
      // The locked end is index 0 when a lock is keyed at 0, otherwise index 1, and the unlocked
      // end is the other one, so only the first two points take part.
      int pointUnlockIndex = pointLockVector.ContainsKey(0) ? 1 : 0;

      Vector3 transitionVec = new Vector3(proccesedPoints[pointLockIndex], proccesedPoints[pointUnlockIndex]); // draw direction

      stripStart = new Point3(proccesedPoints[pointLockIndex]);

      // Uses half the locked end's obesity, else half the unlocked end's, else the full width; for
      // example, obesity 4 at the locked end gives 2.
      float lockWidth = 0.0f;
      if (pointObesity.ContainsKey(pointLockIndex)) {
        lockWidth = pointObesity[pointLockIndex] * 0.5f;
      } else if (pointObesity.ContainsKey(pointUnlockIndex)) {
        lockWidth = pointObesity[pointUnlockIndex] * 0.5f;
      } else {
        lockWidth = width;
      }

      stripStart = Math3D.GetRelativePoint(stripStart, transitionVec, lockWidth);
      stripEnd = new Point3(proccesedPoints[pointUnlockIndex]);

      // The contour is built only for exactly two points, and only when stripStart, moved
      // lockWidth along the wire, is still more than 0.00001 from the unlocked end. Otherwise an
      // empty array returns while stripStart and stripEnd stay set.
      if (pointLockVector.Count > 0 && points.Count() == 2) {
        if (stripStart.Distance(stripEnd) > 0.00001f) { // check losing locked wire
          // create contour with point lock

          // get angle of transition
          float angle1 = Point3.Zero.GetAngleFromXAxis(transitionVec.ToPoint3());

          Vector3 transitionVecRot90 = new Vector3(transitionVec.Y * -1, transitionVec.X, 0.0f); // rotate transition vector by 90 degrees
          Vector3 transitionVecMinusRot90 = new Vector3(transitionVec.Y, transitionVec.X * -1, 0.0f); // rotate transition vector by -90 degrees

          Vector3 lockAngle = pointLockVector[pointLockIndex]; // get lock angle vector
          float angle2 = Point3.Zero.GetAngleFromXAxis(lockAngle.ToPoint3()); // get angle of lock angle vector

          Vector3 lockAngleVecRot90 = new Vector3(pointLockVector[pointLockIndex].Y * -1, pointLockVector[pointLockIndex].X, 0.0f); // rotate BY 90 DEEEEGREE
          Vector3 lockAngleVecMinusRot90 = new Vector3(pointLockVector[pointLockIndex].Y, pointLockVector[pointLockIndex].X * -1, 0.0f); // rotate BY -90 DEEEEGREE

          // This is the wire angle minus the lock angle, wrapped by AngleWrapTo2Pi. The branches
          // split it into zero, below 89°, 89° to 271° and above 271°, and a value matching none
          // of them leaves the result empty.
          var angleDiff = (angle1 - angle2).AngleWrapTo2Pi(); // get angle between 2 vectors

          // main points of contour to draw
          Point3 mainPoint1 = proccesedPoints[pointUnlockIndex].GetRelativePoint(transitionVecMinusRot90, width * 0.5f); // M00
          Point3 mainPoint2 = proccesedPoints[pointUnlockIndex].GetRelativePoint(transitionVecRot90, width * 0.5f); // M01

          Point3 point1 = Point3.Zero;
          Point3 point2 = Point3.Zero;
          Point3 point3 = Point3.Zero;
          Point3 point4 = Point3.Zero;
          // IsZeroAngle is tested first, so values at or just below 2π land here too. Both
          // locked-end corners sit half the width across the lock vector, giving a four-corner
          // loop that repeats its first point to close.
          if (IsZeroAngle(angleDiff)) {
            point2 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecRot90, width * 0.5f);
            point1 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecMinusRot90, width * 0.5f);

            polygonPoints.AddRange(new Point3[] { point2, mainPoint2, mainPoint1, point1, point2 });
          } else if (angleDiff > 0 && angleDiff < DegToRad(89.0f)) {
            point2 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecRot90, width * 0.5f);
            point1 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecMinusRot90, Convert.ToSingle(Math.Cos(angleDiff) * (width * 0.5))); // B
            point4 = Math2D.GetCrossLinesPoint(point2, lockAngle, mainPoint2, transitionVecRot90);
            
            // If point4 lies farther than half the locked end's obesity from the locked point,
            // point2 is pulled in to that distance and point4 is recomputed along the lock's
            // perpendicular.
            if (pointObesity.ContainsKey(pointLockIndex) && proccesedPoints[pointLockIndex].Distance(point4) > pointObesity[pointLockIndex] * 0.5f) {
              point2 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecRot90, pointObesity[pointLockIndex] * 0.5f);
              point4 = Math2D.GetCrossLinesPoint(point2, lockAngleVecRot90, mainPoint2, transitionVecRot90);
            }

            point3 = Math2D.GetCrossLinesPoint(point1, lockAngleVecRot90, mainPoint1, transitionVecMinusRot90);
            
            polygonPoints.AddRange(new Point3[] { point2, point4, mainPoint2, mainPoint1, point3, point1, point2 });
          } else if (angleDiff >= DegToRad(89.0f) && angleDiff <= DegToRad(271.0f)) {
            point2 = proccesedPoints[pointLockIndex].GetRelativePoint(transitionVecRot90, width * 0.5f);
            point1 = proccesedPoints[pointLockIndex].GetRelativePoint(transitionVecMinusRot90, width * 0.5f);

            polygonPoints.AddRange(new Point3[] { point2, mainPoint2, mainPoint1, point1, point2 });
          } else if (angleDiff > DegToRad(271.0f) && angleDiff <= (float)(Math.PI * 2)) {
            point2 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecRot90, Convert.ToSingle(Math.Cos(angleDiff) * (width * 0.5)));
            point1 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecMinusRot90, width * 0.5f);
            point3 = Math2D.GetCrossLinesPoint(point1, lockAngle, mainPoint1, transitionVecMinusRot90); // B
            
            if (pointObesity.ContainsKey(pointLockIndex) && proccesedPoints[pointLockIndex].Distance(point3) > pointObesity[pointLockIndex] * 0.5f) {
              point1 = proccesedPoints[pointLockIndex].GetRelativePoint(lockAngleVecMinusRot90, pointObesity[pointLockIndex] * 0.5f);
              point3 = Math2D.GetCrossLinesPoint(point1, lockAngleVecMinusRot90, mainPoint1, transitionVecMinusRot90);
            }

            point4 = Math2D.GetCrossLinesPoint(point2, lockAngleVecRot90, mainPoint2, transitionVecRot90);

            polygonPoints.AddRange(new Point3[] { point2, point4, mainPoint2, mainPoint1, point3, point1, point2 });
          }

          stripEnd = new Point3(proccesedPoints[pointUnlockIndex]);
        }
      }

      return polygonPoints.ToArray();
    }

    /// <summary>
    /// Fewer than two points yield an empty array. Each point is offset half the width to both
    /// sides of the direction to the next point, and the last point reuses the previous direction.
    /// The up side runs forward and the down side is appended reversed, so (0,0),(10,0) with width
    /// 2 gives (0,-1),(10,-1),(10,1),(0,1).
    /// </summary>
    static Point3[] CreateSimple(IEnumerable<Point3> points, float width) {
      List<Point3> proccesedPoints = new List<Point3>();
      proccesedPoints.AddRange(points);

      List<Point3> res1 = new List<Point3>();
      List<Point3> res2 = new List<Point3>();

      if (proccesedPoints.Count < 2) {
        return res1.ToArray();
      }

      Vector3 direction = new Vector3(proccesedPoints[0], proccesedPoints[1]);
      direction.Normalize();
      Vector3 vectorToUp = new Vector3(Point3.Invalid, Point3.Invalid);
      Vector3 vectorToDown = new Vector3(Point3.Invalid, Point3.Invalid);

      for (int i = 0; i < proccesedPoints.Count(); i++) {
        if (i < proccesedPoints.Count() - 1) {
          direction = new Vector3(proccesedPoints[i], proccesedPoints[i + 1]);
          direction.Normalize();
        }

        vectorToUp = new Vector3(direction.Y, -direction.X, 0.0f);
        vectorToDown = new Vector3(-direction.Y, direction.X, 0.0f);

        var up_point = proccesedPoints[i].GetRelativePoint(vectorToUp, width * 0.5f);
        var down_point = proccesedPoints[i].GetRelativePoint(vectorToDown, width * 0.5f);

        // One invalid offset point makes the whole contour null, not just shorter.
        if (!up_point.IsValid() || !down_point.IsValid()) {
          return null;
        }

        res1.Add(up_point);
        res2.Add(down_point);
      }

      res2.Reverse();
      res1.AddRange(res2);

      return res1.ToArray();
    }

    /// <summary>
    /// Walks each consecutive pair in steps of wireWidth plus a third of it, emitting one quad per
    /// step. With wireWidth 3 on a segment of length 10 the steps start at 0, 4 and 8. The third
    /// step is dropped because its topP2 would lie 10.5 along the segment, past its end.
    /// </summary>
    public static WireStripItem[] CreateStripsFromPoints(IEnumerable<Point3> points, float wireWidth) {      
      List<WireStripItem> strips = new List<WireStripItem>();
      List<Point3> proccesedPoints = new List<Point3>();

      proccesedPoints.AddRange(points);

      float wireStripsIndent = wireWidth / 3.0f;

      // Fewer than two points give no strips, and a zero-length segment gives none because dist
      // must exceed distStart.
      if (points.Count() > 1) {
        for (int i = 1; i < proccesedPoints.Count(); i++) {
          var prevPoint = proccesedPoints[i - 1];
          var point = proccesedPoints[i];

          var dist = prevPoint.Distance(point);
          var direction = Math2D.GetVectorFromTwoPointsAndSize(prevPoint, point, 1.0f);
          var vectorToDown = new Vector3(direction.Y, direction.X * -1, 0.0f);

          Point3 stripSegmentStart = prevPoint;
          float distStart = 0.0f;
          float distShift = wireWidth * 0.5f;

          Point3 topStartPoint = stripSegmentStart.GetRelativePoint(vectorToDown, distShift);
          Point3 bottomStartPoint = stripSegmentStart.GetRelativePoint(vectorToDown * -1, distShift);

          while (dist > distStart) {
            bool isInRange = true;
            // The top edge starts half a width further along than the bottom edge, which begins at
            // the step start itself.
            var topP1 = stripSegmentStart.GetRelativePoint(vectorToDown, distShift).GetRelativePoint(direction, distShift);
            topP1 = CorrectStripPointPosition(topStartPoint, dist, direction, topP1, ref isInRange);

            var topP2 = topP1.GetRelativePoint(direction, wireStripsIndent);
            topP2 = CorrectStripPointPosition(topStartPoint, dist, direction, topP2, ref isInRange);

            var bottomP1 = stripSegmentStart.GetRelativePoint(vectorToDown * -1, distShift);
            bottomP1 = CorrectStripPointPosition(bottomStartPoint, dist, direction, bottomP1, ref isInRange);

            var bottomP2 = bottomP1.GetRelativePoint(direction, wireStripsIndent);
            bottomP2 = CorrectStripPointPosition(bottomStartPoint, dist, direction, bottomP2, ref isInRange);

            // A strip is kept only when none of its four points had to be clamped.
            if (isInRange)
              strips.Add(new WireStripItem(new Point3[] { topP1, topP2, bottomP2, bottomP1 }));

            stripSegmentStart = stripSegmentStart.GetRelativePoint(direction, wireWidth + wireStripsIndent);

            distStart += wireWidth + wireStripsIndent;
          }
        }
      }

      return strips.ToArray();
    }

    /// <summary>
    /// Clamps a point farther than maxLen from the offset segment start onto that distance along v,
    /// and marks the strip out of range.
    /// </summary>
    private static Point3 CorrectStripPointPosition(Point3 btmPoint, float maxLen, Vector3 v, Point3 crctPnt, ref bool isInRange) {
      if (btmPoint.Distance(crctPnt) > maxLen) {
        isInRange = false;
        return Math3D.GetRelativePoint(btmPoint, v, maxLen);
      }
      return crctPnt;
    }

    /// <summary>
    /// Values of 6.28 or more are shifted down by 2π, then anything below 0.00001 counts as zero,
    /// negatives included; for example, 6.2831 becomes about -0.00009 and counts as zero.
    /// </summary>
    private static bool IsZeroAngle(float angle) {
      bool ret = false;
      if (angle >= 6.28f)
        angle -= (float)(Math.PI * 2.0f);

      if (angle < 0.00001f)
        ret = true;

      return ret;
    }

    private static float DegToRad(float angle) {
      return Convert.ToSingle((Math.PI / 180.0) * angle);
    }
  }
}
