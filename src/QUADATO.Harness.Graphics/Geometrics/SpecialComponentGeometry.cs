/*
 * Builds the outline geometry for electrical symbols: fuse, light, capacitor and resistor. Every
 * shape is centered on the origin, and every coordinate is a fixed multiple of the size argument,
 * so size scales the whole symbol uniformly. Each line is built from a Point2 and a Vector2
 * coordinate pair.
 */
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Geometrics
{
    public static class SpecialComponentGeometry
    {

        /// <summary>
        /// The box spans ±1.5·size horizontally and ±0.5·size vertically. The fifth line runs the
        /// full width from -3·size to 3·size through the middle of the box. For size 2 the box
        /// spans x -3..3 and y -1..1, and the line runs from -6 to 6.
        /// </summary>
        public static Line2[] GetFuseSymbolLines(float size)
        {
            return new Line2[] {
                      new Line2(new Point2(-1.5f * size, 0.5f * size), new Vector2(1.5f * size, 0.5f * size)), //upper hor
                  new Line2(new Point2(-1.5f * size, -0.5f * size), new Vector2(1.5f * size, -0.5f * size)), //lower hor
                  new Line2(new Point2(-1.5f * size, 0.5f * size), new Vector2(-1.5f * size, -0.5f * size)), //left vert
                  new Line2(new Point2(1.5f * size, 0.5f * size), new Vector2(1.5f * size, -0.5f * size)), //right vert
                      // new geometry elements
                      new Line2(new Point2(-3f * size, 0f), new Vector2(3.0f * size, 0f))
              };
        }

        /// <summary>
        /// The circle has radius size/2, and the two lines form an X whose ends lie on it. hsSin =
        /// sin(π/4)·hs ≈ 0.7071·hs, so for size 2 (hs = 1) the ends sit at (±0.707, ±0.707), which
        /// is at distance 1 from the center.
        /// </summary>
        public static System.Tuple<Circle2, Line2[]> GetLightSymbolGeometries(float size)
        {
            float hs = size / 2f;
            float hsSin = MathUtils.Sin((float)(System.Math.PI / 4.0)) * hs;
            Circle2 circle = new Circle2(Point2.Zero, hs);
            //upportant defining order - we push them to graphics
            Line2[] lines = new Line2[] {
            new Line2(new Point2(hsSin, hsSin), new Vector2(-hsSin, -hsSin)),
            new Line2(new Point2(hsSin, -hsSin), new Vector2(-hsSin, hsSin))
        };
            return System.Tuple.Create(circle, lines);
        }
        /// <summary>
        /// Two plates of height size sit at x = ±0.1·size, and leads run from ±size to the plates.
        /// For size 10 the plates are at x = ±1 spanning y -5..5, and the leads run -10..-1 and
        /// 1..10. The 0.1 gap is fixed and does not change with size.
        /// </summary>
        public static Line2[] GetCapacitorSymbolLines(float size)
        {
            float indention = 0.1f;
            Line2[] lines = //from left to right - out file as drawed
            {
                    new Line2(new Point2(-indention * size, 0.5f * size), new Vector2(-indention * size, -0.5f * size)),
                    new Line2(new Point2(indention * size, 0.5f * size), new Vector2(indention * size, -0.5f * size)),
                    new Line2(new Point2(-1f * size, 0), new Vector2(-indention * size, 0f)),
                    new Line2(new Point2(indention * size, 0), new Vector2(1 * size, 0f))
            };

            return lines;
        }

        /// <summary>
        /// Uses the same box as the fuse, but its two leads stop at the box edges (-3·size to
        /// -1.5·size and 1.5·size to 3·size) instead of crossing through the box.
        /// </summary>
        public static Line2[] GetResistorSymbolLines(float size)
        {
            Line2[] lines = //from left to right - out file as drawed
            {
                    new Line2(new Point2(-1.5f * size, 0.5f * size), new Vector2(1.5f * size, 0.5f * size)), //upper hor
                    new Line2(new Point2(-1.5f * size, -0.5f * size), new Vector2(1.5f * size, -0.5f * size)), //lower hor
                    new Line2(new Point2(-1.5f * size, 0.5f * size), new Vector2(-1.5f * size, -0.5f * size)), //left vert
                    new Line2(new Point2(1.5f * size, 0.5f * size), new Vector2(1.5f * size, -0.5f * size)), //right vert

                  new Line2(new Point2(-3f * size, 0f), new Vector2(-1.5f * size, 0f)), //1st connecting line
                  new Line2(new Point2(1.5f * size, 0f), new Vector2(3.0f * size, 0f)) //2nd  connecting line
                };

            return lines;
        }

    }
}
