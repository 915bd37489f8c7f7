/*
 * Draws a splice point in one of two ways, chosen each time the graphics are built. With the
 * splice view on, it draws a cross with two elliptical arcs around the point, using the splice
 * size and splice color. With it off, it draws the base component point graphics in the normal
 * color. Create always runs the base Create before choosing.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Algorithms;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable, SerializedClass("r2_splice")]
    public class R2DNSplice : R2DNSpecialComponentPoint
    {
        public R2DNSplice() { }

        /// <summary>
        /// All values are passed through to the base class, which holds the center, size, rotation,
        /// view flag, splice size and color that Create reads.
        /// </summary>
        public R2DNSplice(Point3 center, float size, float rotation, bool spliceView, float spliceSize,
            FlexColor spliceColor, bool register) : base(center, size, rotation, spliceView, spliceSize, spliceColor, register)
        { }

        protected override void Create()
        {
            base.Create();
            // The view flag is read on every rebuild, so toggling it changes the symbol the next
            // time Create runs.
            if (_spliceView)
            {
                _Color = _spliceColor;
                // The horizontal and vertical lines reach 0.9 of the splice size each way, so they
                // stop short of the outer arc. For example, a splice size of 10 gives lines from
                // -9 to +9.
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(-_spliceSize * 0.9f, 0, 0), _center + new Vector3(_spliceSize * 0.9f, 0, 0));
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(0, -_spliceSize * 0.9f, 0), _center + new Vector3(0, _spliceSize * 0.9f, 0));
                // Both arcs share the center and have equal axes, with radii of half and all of
                // the splice size. A size of 10 gives radii 5 and 10, sweeping from 0 to 1.
                GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_spliceSize * 0.5f, 0, 0), _center + new Vector3(0, _spliceSize * 0.5f, 0), 0f, 1);
                GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_spliceSize, 0, 0), _center + new Vector3(0, _spliceSize, 0), 0f, 1);
            }
            else
            {
                // The normal color is set before CreateGraphics so the base symbol is not drawn in
                // the splice color left from an earlier splice-view build.
                _Color = _color;
                base.CreateGraphics();
            }
        }
    }
}
