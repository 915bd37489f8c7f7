/*
 * Draws a twist decoration as a zigzag line along both sides of a cable path segment. Decorate
 * derives a rim offset from Obesity and runs DecorateAtSide once for each side. Each run walks the
 * rim points in pairs, alternating corners toward the inner and outer perpendicular of each side
 * segment. A DrawingInfo is carried across segments so the zigzag continues through bends. The
 * perpendicular helpers pick the rotated side direction that points toward or away from the axis
 * point, while IsBehindEnd and CalculateUndrawnLength use projections onto the side line to end
 * each segment's run and measure what is left.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dctwist")]
    public class R2DCTwist : R2DCControlPathSegment
    {
        public R2DCTwist() : base()
        {
            Initialize();
        }

        protected void Initialize()
        {
            _ContentType |= (GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE);
        }

        /// <summary>
        /// Returns the given points unchanged, so the twist is drawn directly on the rim points it
        /// receives.
        /// </summary>
        protected override List<BendPoint> CalculateRimPoints(List<BendPoint> points)
        {
            return points;
        }

        /// <summary>
        /// Draws a zigzag from startPoint toward endPoint out of alternating vectorIn and vectorOut
        /// steps. It returns the point where drawing stopped, so a following call can pass that
        /// point as pointToAppendTo and continue the line. lastDrawnToInner is carried between
        /// calls by reference and decides which vector comes next.
        /// </summary>
        protected Point2 DrawRim(Point2 startPoint, 
                                 Point2 endPoint, 
                                 Vector2 vectorIn, 
                                 Vector2 vectorOut,
                                 ref bool lastDrawnToInner,
                                 Point2 pointToAppendTo)
        {
            float lineLength = Math2D.GetPointPointDistance(startPoint, endPoint);
            float lenghtInner = vectorIn.Length;
            float lengthOuter = vectorOut.Length;

            // Each unit's length along the line is its vector length scaled by the cosine of the
            // fixed angle. One full unit is an inner step plus an outer step, which gives
            // lenTotal.
            float lenFirstUnitInner = lenghtInner * MathUtils.Cos(0.7853982f);
            float lenFirsUnitOuter = lengthOuter * MathUtils.Cos(0.7853982f);

            float lenTotal = lenFirstUnitInner + lenFirsUnitOuter;
            float lenRemainder;

            int numOfFullUnits;

            Vector2 firstVector = Vector2.Invalid;
            Vector2 secondVector = Vector2.Invalid;

            Point2 startOfLine = startPoint + vectorIn * 0.5f;

            // An invalid pointToAppendTo marks a fresh start. A lead-in of half vectorIn is drawn,
            // and half an inner unit is taken off the length before full units are counted.
            if (pointToAppendTo.IsInvalid())
            {
                GraphicsLibrary.Instance.InsertLine(startPoint, startOfLine);

                startOfLine = startPoint + vectorIn * 0.5f;
                firstVector = vectorIn;
                secondVector = vectorOut;
                lastDrawnToInner = true;

                numOfFullUnits = (int)System.Math.Floor((lineLength - 0.5f * lenFirstUnitInner) / lenTotal);
            }
            else
            {
                startOfLine = pointToAppendTo;
                secondVector = lastDrawnToInner ? vectorOut : vectorIn;
                firstVector = lastDrawnToInner ? vectorIn : vectorOut;

                // When continuing, the length already covered is the distance from startPoint to
                // the projection of pointToAppendTo onto the line. For example, a length of 10
                // with 2 covered and lenTotal 3 gives floor(8 / 3) = 2 full units.
                lenRemainder = Math2D.GetPointPointDistance(Math2D.GetPointProjectionOntoLine(pointToAppendTo, startPoint, endPoint).ToPoint2(), startPoint);
                numOfFullUnits = (int)System.Math.Floor((lineLength - lenRemainder) / lenTotal);
            }

            // Each unit draws secondVector and then firstVector, so the alternation carries over
            // from the previous call.
            for (int i = 0; i < numOfFullUnits; i++)
            {
                Point2 endOfFirstVector = startOfLine + secondVector;
                GraphicsLibrary.Instance.InsertLine(startOfLine, endOfFirstVector);

                startOfLine = endOfFirstVector + firstVector;
                GraphicsLibrary.Instance.InsertLine(endOfFirstVector, startOfLine);
            }

            // If the length left after the full units still exceeds one outer unit, one more
            // vectorOut step is drawn. lastDrawnToInner is then flipped to record that step.
            if ((lineLength - (numOfFullUnits * lenTotal + (pointToAppendTo.IsInvalid() ?  0.5f * lenFirstUnitInner : Math2D.GetPointPointDistance(Math2D.GetPointProjectionOntoLine(pointToAppendTo, startPoint, endPoint), startPoint))))  >  lenFirsUnitOuter)
            {
                GraphicsLibrary.Instance.InsertLine(startOfLine, startOfLine + vectorOut);
                startOfLine = startOfLine + vectorOut;
                lastDrawnToInner = lastDrawnToInner ? false : true;
            }
            
            return startOfLine;
        }

        /// <summary>
        /// Rotates the side's direction from point1 to point2 a quarter turn each way. It keeps the
        /// rotation that makes the smaller angle with the vector from point1's side point to its
        /// axis point, so the result points toward the axis. The result is not normalized.
        /// </summary>
        private Vector2 CalcSideToInnerPerpendicular(BendPoint point1, BendPoint point2, Side side)
        {
            Vector2 axisVactor = side == Side.Side1 ? new Vector2(point1.Side1Point, point2.Side1Point) : new Vector2(point1.Side2Point, point2.Side2Point);
            Vector2 bendVector = side == Side.Side1 ? new Vector2(point1.Side1Point, point1.AxisPoint) : new Vector2(point1.Side2Point, point1.AxisPoint);

            Vector2 rotatedVectorPlus = axisVactor.GetRotated(MathUtils.HalfPI);
            Vector2 rotatedVectorMinus = axisVactor.GetRotated(-MathUtils.HalfPI);

            if (System.Math.Abs(rotatedVectorPlus.GetMinimalAngleTo(bendVector)) < System.Math.Abs(rotatedVectorMinus.GetMinimalAngleTo(bendVector)))
            {
                return rotatedVectorPlus;
            }
            else
            {
                return rotatedVectorMinus;
            }
           
        }

        /// <summary>
        /// Works like CalcSideToInnerPerpendicular, but compares against the vector from the axis
        /// point to the side point, so the result points away from the axis.
        /// </summary>
        private Vector2 CalcSideToOuterPerpendicular(BendPoint point1, BendPoint point2, Side side)
        {
            Vector2 axisVactor = side == Side.Side1 ? new Vector2(point1.Side1Point, point2.Side1Point) : new Vector2(point1.Side2Point, point2.Side2Point);
            Vector2 bendVector = side == Side.Side1 ? new Vector2(point1.AxisPoint, point1.Side1Point) : new Vector2(point1.AxisPoint, point1.Side2Point);

            Vector2 rotatedVectorPlus = axisVactor.GetRotated(MathUtils.HalfPI);
            Vector2 rotatedVectorMinus = axisVactor.GetRotated(-MathUtils.HalfPI);

            if (System.Math.Abs(rotatedVectorPlus.GetMinimalAngleTo(bendVector)) < System.Math.Abs(rotatedVectorMinus.GetMinimalAngleTo(bendVector)))
            {
                return rotatedVectorPlus;
            }
            else
            {
                return rotatedVectorMinus;
            }

        }

        /// <summary>
        /// Rotates the inner perpendicular by the fixed angle in both directions and keeps the
        /// rotation with the smaller angle to the perpendicular. On a tie, the negative rotation
        /// wins.
        /// </summary>
        private Vector2 CalcSideToInner(BendPoint point1, BendPoint point2, Side side)
        {
            Vector2 perpendicularVector = CalcSideToInnerPerpendicular(point1, point2, side);

            Vector2 rotatedVectorPlus = perpendicularVector.GetRotated(0.7853982f);
            Vector2 rotatedVectorMinus = perpendicularVector.GetRotated(-0.7853982f);

            if (System.Math.Abs(rotatedVectorPlus.GetMinimalAngleTo(perpendicularVector)) >= System.Math.Abs(rotatedVectorMinus.GetMinimalAngleTo(perpendicularVector)))
            {
                return rotatedVectorMinus; 
            }
            else
            {
                return rotatedVectorPlus;
            }

        }

        /// <summary>
        /// Outer counterpart of CalcSideToInner, with the same tie rule.
        /// </summary>
        private Vector2 CalcSideToOuter(BendPoint point1, BendPoint point2, Side side)
        {
            Vector2 perpendicularVector = CalcSideToOuterPerpendicular(point1, point2, side);

            Vector2 rotatedVectorPlus = perpendicularVector.GetRotated(0.7853982f);
            Vector2 rotatedVectorMinus = perpendicularVector.GetRotated(-0.7853982f);

            if (System.Math.Abs(rotatedVectorPlus.GetMinimalAngleTo(perpendicularVector)) >= System.Math.Abs(rotatedVectorMinus.GetMinimalAngleTo(perpendicularVector)))
            {
                return rotatedVectorMinus;
            }
            else
            {
                return rotatedVectorPlus;
            }

        }

        /// <summary>
        /// Projects examinedPoint onto the side line and returns true when the projection lies at
        /// least as far from point1's side point as point2's side point does. Squared lengths are
        /// compared, which gives the same ordering as plain lengths.
        /// </summary>
        private bool IsBehindEnd(BendPoint point1, BendPoint point2, Point2 examinedPoint, Side side)
        {
            Point2 projection = Point2.Invalid;
            Vector2 originalVector;
            Vector2 examinedVector;

            if (side == Side.Side1)
            {
                projection = Math2D.GetPointProjectionOntoLine(examinedPoint, point1.Side1Point, point2.Side1Point).ToPoint2();
                originalVector = new Vector2(point1.Side1Point, point2.Side1Point);
                examinedVector = new Vector2(point1.Side1Point, projection);
            }
            else
            {
                projection = Math2D.GetPointProjectionOntoLine(examinedPoint, point1.Side2Point, point2.Side2Point).ToPoint2();
                originalVector = new Vector2(point1.Side2Point, point2.Side2Point);
                examinedVector = new Vector2(point1.Side2Point, projection);
            }

            if (examinedVector.LengthSquared >= originalVector.LengthSquared)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the distance along the side line from the projection of examinedPoint to
        /// point2's side point.
        /// </summary>
        private float CalculateUndrawnLength(BendPoint point1, BendPoint point2, Point2 examinedPoint, Side side)
        {
            Point2 projection = Point2.Invalid;

            if (side == Side.Side1)
            {
                return Math2D.GetPointPointDistance(Math2D.GetPointProjectionOntoLine(examinedPoint, point1.Side1Point, point2.Side1Point).ToPoint2(), point2.Side1Point);
            }
            else
            {
                return Math2D.GetPointPointDistance(Math2D.GetPointProjectionOntoLine(examinedPoint, point1.Side2Point, point2.Side2Point).ToPoint2(), point2.Side2Point);
            }
        }

        /// <summary>
        /// The rim offset is a quarter of Obesity, so Obesity 8 gives 2. The step along the side
        /// line is derived from that offset through the tangent of the fixed angle. Each side is
        /// then decorated independently, with its own DrawingInfo created inside DecorateAtSide.
        /// </summary>
        protected override void Decorate(List<BendPoint> rimPoints)
        {
            float rimDistance = this.Obesity / 4;
            float stepDistance = rimDistance / MathUtils.Tan(0.7853982f);

            DrawingInfo infoSide1 = new DrawingInfo();
            DrawingInfo infoSide2 = new DrawingInfo();

            DecorateAtSide(rimPoints, stepDistance, rimDistance, Side.Side1);
            DecorateAtSide(rimPoints, stepDistance, rimDistance, Side.Side2);
        }

        /// <summary>
        /// Requires at least one rim point, because rimPoints[0] is read first. Points are walked
        /// in pairs. info keeps the last drawn corner, the side the next corner goes to, and how
        /// much of the current step is already covered, so the zigzag runs on across segment
        /// joints.
        /// </summary>
        private void DecorateAtSide(List<BendPoint> rimPoints, float stepDistance, float rimDistance, Side side)
        {
            BendPoint secondPoint = rimPoints[0];

            DrawingInfo info = new DrawingInfo();

            for (int i = 1; i < rimPoints.Count; i++)
            {
                BendPoint firstPoint = secondPoint;
                secondPoint = rimPoints[i];

                float distance = Math2D.GetPointPointDistance(firstPoint.GetSidePoint(side), secondPoint.GetSidePoint(side));

                // Segments shorter than 0.00001 are not drawn. Their tiny length is still added to
                // the covered ratio before the walk moves on.
                if (distance < 0.00001f)
                {
                    info.DrawnRatio += distance / stepDistance;
                    continue;
                }

                // The step vector along the side has length stepDistance. The inner and outer
                // offsets have length rimDistance and are perpendicular to this side segment, so
                // they follow each bend.
                Vector2 vectorToNextPoint = stepDistance * new Vector2(firstPoint.GetSidePoint(side), secondPoint.GetSidePoint(side)).ToNormalized();
                Vector2 vectorToOuter = rimDistance * CalcSideToOuterPerpendicular(firstPoint, secondPoint, side).ToNormalized();
                Vector2 vectorToInner = rimDistance * CalcSideToInnerPerpendicular(firstPoint, secondPoint, side).ToNormalized();

                Point2 endPoint = Point2.Invalid; 
                // Continues from the last drawn corner when there is one; otherwise starts at the
                // segment's side point.
                Point2 startPoint = info.LastPoint.IsValid() ? info.LastPoint : firstPoint.GetSidePoint(side);

                // When continuing, the first corner lies the not-yet-covered fraction of a step
                // along the new segment, offset by half an offset toward the current side. For
                // example, a DrawnRatio of 0.25 puts it 0.75 of a step in.
                if (info.LastPoint.IsValid())
                {
                    endPoint = firstPoint.GetSidePoint(side) + info.ToDrawRatio * vectorToNextPoint + 0.5f * (info.DrawToInner ? vectorToInner : vectorToOuter);
                }
                else
                {
                    // On the first segment, the first corner is half a step along and half an
                    // offset inward, matching DrawingInfo's initial inner direction.
                    endPoint = firstPoint.GetSidePoint(side) + 0.5f * (vectorToInner + vectorToNextPoint);
                }

                // Keeps drawing corners until the next one would project at or past the segment
                // end. Each drawn corner flips the direction and resets the covered ratio.
                while (!IsBehindEnd(firstPoint, secondPoint, endPoint, side))
                {
                    GraphicsLibrary.Instance.InsertLine(startPoint, endPoint);

                    info.DrawLineTo(endPoint);

                    startPoint = endPoint;
                    // The next corner is one full step along plus a full offset toward the side
                    // now current. The line therefore swings from half an offset on one side to
                    // half an offset on the other.
                    endPoint = startPoint + vectorToNextPoint + (info.DrawToInner ? vectorToInner : vectorToOuter);
                }

                // The length from the last corner's projection to the segment end counts as part
                // of the next step, so the next segment's first corner keeps the spacing.
                float distTest = CalculateUndrawnLength(firstPoint, secondPoint, startPoint, side);

                info.DrawnRatio += distTest / stepDistance;   
            }

            // Closes the side with a line from the last corner to the side point of the final rim
            // point.
            GraphicsLibrary.Instance.InsertLine(info.LastPoint, rimPoints[rimPoints.Count - 1].GetSidePoint(side));
        }

        /// <summary>
        /// Mutable state for one side's walk: the side the next corner goes to, the covered
        /// fraction of the current step, and the last drawn corner. It starts pointing inward with
        /// no last point.
        /// </summary>
        private class DrawingInfo
        {
            private bool _drawToInner;
            private float _drawnRatio;
            private Point2 _lastPoint;

            public DrawingInfo()
            {
                _drawToInner = true;
                _lastPoint = Point2.Invalid;
            }

            public float DrawnRatio
            {
                get
                {
                    return _drawnRatio;
                }

                set
                {
                    _drawnRatio = value;
                }
            }

            public float ToDrawRatio
            {
                get
                {
                    // Gives the fraction of the current step still to cover, which is 1 when
                    // nothing is covered.
                    return 1 - DrawnRatio;
                }
            }

            public bool DrawToInner
            {
                get
                {
                    return _drawToInner;
                }
            }

            public bool DrawToOuter
            {
                get
                {
                    return !DrawToInner;
                }
            }

            public Point2 LastPoint
            {
                get
                {
                    return _lastPoint;
                }

                set
                {
                    _lastPoint = value;
                }
            }

            /// <summary>
            /// Recording a corner flips the direction, clears the covered fraction and stores the
            /// point.
            /// </summary>
            public void DrawLineTo(Point2 point)
            {
                _drawToInner = !_drawToInner;
                _drawnRatio = 0;
                _lastPoint = point;
            }
        }
    }
}
