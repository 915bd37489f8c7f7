/*
 * Four nailboard special components (capacitor, fuse, light and resistor) share one drawing
 * pattern on top of R2DNSpecialComponentPoint. In splice view each one switches to the splice
 * color and draws its symbol from SpecialComponentGeometry at the current Size, moving every point
 * through RotateAndTranslatePoint. Outside splice view each one restores the normal color and
 * falls back to CreateGraphics. Each Create calls base.Create first, which sets the line width and
 * a flat-capped pattern in splice view before the symbol is inserted.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Graphics.Geometrics;
namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [SerializedClass("r2dncapacitor")]
    public class R2DNCapacitor : R2DNSpecialComponentPoint
    {
        public R2DNCapacitor()
        {
            ContentType = GRAPH_TYPE.LINE;
        }
        /// <summary>
        /// The capacitor size and color are passed into the base's splice size and splice color, so
        /// Size and Color return them only while splice view is on.
        /// </summary>
        public R2DNCapacitor(Point3 center, float size, float rotation, bool spliceView, float capacitorSize, FlexColor capacitorColor, bool register) 
            : base(center, size, rotation, spliceView, capacitorSize, capacitorColor, register)
        {
        }

        protected override void Create()
        {
            base.Create();
            if (_spliceView)
            {
                _Color = _spliceColor;
                // Size returns the splice size here because splice view is on. Each Line2 becomes
                // one inserted line whose two points are its Origin and its Direction converted to
                // a point, both rotated by the component rotation and then shifted to the center.
                foreach (Line2 l in SpecialComponentGeometry.GetCapacitorSymbolLines(Size))
                {
                    GraphicsLibrary.Instance.InsertLine(RotateAndTranslatePoint(l.Origin), RotateAndTranslatePoint(l.Direction.ToPoint3()));
                }
            }
            else
            {
                // Outside splice view no symbol is drawn, and the base CreateGraphics returns
                // early only in splice view, so this call reaches the control point's own
                // graphics.
                _Color = _color;
                CreateGraphics();
            }
        }
    }

    [SerializedClass("r2dnfuse")]
    public class R2DNFuse : R2DNSpecialComponentPoint
    {
        public R2DNFuse()
        {
            ContentType = GRAPH_TYPE.LINE;
        }
        public R2DNFuse(Point3 center, float size, float rotation, bool spliceView, float fuseSize, FlexColor fuseColor, bool register)
            : base(center, size, rotation, spliceView, fuseSize, fuseColor, register)
        {
            
        }

        protected override void Create()
        {
            base.Create();
            if (_spliceView)
            {
                _Color = _spliceColor;
                foreach (Line2 l in SpecialComponentGeometry.GetFuseSymbolLines(Size))
                {
                    GraphicsLibrary.Instance.InsertLine(RotateAndTranslatePoint(l.Origin), RotateAndTranslatePoint(l.Direction.ToPoint3()));
                }
            }
            else
            {
                _Color = _color;
                CreateGraphics();
            }
        }
    }

    [SerializedClass("r2dnlight")]
    public class R2DNLight : R2DNSpecialComponentPoint
    {
        public R2DNLight()
        {
            // Unlike the other three components, the light combines LINE with PERIMETER, which
            // matches a symbol made of a circle as well as lines.
            ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.PERIMETER;
        }
        public R2DNLight(Point3 center, float size, float rotation, bool spliceView, float lightSize, FlexColor lightColor, bool register)
            : base(center, size, rotation, spliceView, lightSize, lightColor, register)
        {
        }

        protected override void Create()
        {
            base.Create();

            if (_spliceView)
            {
                _Color = _spliceColor;
                base.Create();
                var geom = SpecialComponentGeometry.GetLightSymbolGeometries(Size);
                Circle2 circ = geom.Item1;
                Line2[] lines = geom.Item2;
                // Only the circle center is rotated, and the two axis points lie one radius along
                // world X and Y from it. For radius 2 and a transformed center of (5,5,0), they
                // are (7,5,0) and (5,7,0). Because the arc is a circle, leaving the axes unrotated
                // does not change its shape.
                Point3 circleCenter = RotateAndTranslatePoint(circ.Center);
                Point3 circleXPoint = circleCenter + circ.Radius * Harness.MathLib.Vector3.UnitX;
                Point3 circleYPoint = circleCenter + circ.Radius * Harness.MathLib.Vector3.UnitY;
                GraphicsLibrary.Instance.InsertEllipticalArc(circleCenter, circleXPoint, circleYPoint, 0f, 1);

                foreach (Line2 l in lines)
                {
                    GraphicsLibrary.Instance.InsertLine(RotateAndTranslatePoint(l.Origin),
                                                        RotateAndTranslatePoint(l.Direction.ToPoint3()));
                }
            }
            else
            {
                _Color = _color;
                CreateGraphics();
            }
        }
    }

    [SerializedClass("r2dnresistor")]
    public class R2DNResistor : R2DNSpecialComponentPoint {
        
        public R2DNResistor()
        { }

        public R2DNResistor(Point3 center, float size, float rotation, bool spliceView, float resistorSize, FlexColor resistorColor, bool register)
            : base(center, size, rotation, spliceView, resistorSize, resistorColor, register)
        {
            
        }

        protected override void Create()
        {
            base.Create();
            if (_spliceView)
            {
                _Color = _spliceColor;
                // Follows the same pattern as the capacitor, using the resistor's symbol lines.
                foreach(Line2 l in SpecialComponentGeometry.GetResistorSymbolLines(Size))
                {
                    GraphicsLibrary.Instance.InsertLine(RotateAndTranslatePoint(l.Origin), RotateAndTranslatePoint(l.Direction.ToPoint3()));
                }
            }
            else
            {
                _Color = _color;
                CreateGraphics();
            }
        }
    }
}
