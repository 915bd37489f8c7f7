/*
 * A scale manipulator that reuses the translate manipulator's arrow and plane handles with scale
 * options, plus a fourth arrow for uniform scaling. Init builds the root through
 * R3DManipulator_Init and hangs the handles under the first sub node. SetUsability enables or
 * disables each handle whose scale option is listed.
 */
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public class R3DScaleManipulator : R3DTranslateManipulator
    {
        public R3DScaleManipulator(IRenderableParams param) : base(param)
        {
        }

        protected override void Init(IRenderableParams param)
        {
            // base.Init is not called; the handle set comes from the option lists passed below.
            R3DManipulator_Init(param);
            var middle = _SceneNode.SubNodes[0].Renderable;
            InitArrows(middle, new[] { Manipulator3DOptions.ScaleX, Manipulator3DOptions.ScaleY, Manipulator3DOptions.ScaleZ, Manipulator3DOptions.ScaleXYZ }, param);
            InitPlanes(middle, new[] { Manipulator3DOptions.ScaleXY, Manipulator3DOptions.ScaleXZ, Manipulator3DOptions.ScaleYZ }, param);
        }

        public override void SetUsability(List<Manipulator3DOptions> opts, bool value)
        {
            R3DManipulatorArrow x, y, z, xyz;
            R3DManipulatorPlane xy, yz, xz;
            SortChildren(out x, out y, out z, out xy, out yz, out xz);
            // The uniform arrow is looked up among the direct Children by its Scale direction,
            // because SortChildren returns only the axis arrows and planes.
            xyz = Children.OfType<R3DManipulatorArrow>().FirstOrDefault(a => a.Direction == ArrowDir.Scale);

            // A handle changes only when it exists and its option is in opts; handles not listed
            // keep their current state.
            if ((x != null) && opts.Contains(Manipulator3DOptions.ScaleX))
                SetUsability(x, value);
            if ((y != null) && opts.Contains(Manipulator3DOptions.ScaleY))
                SetUsability(y, value);
            if ((z != null) && opts.Contains(Manipulator3DOptions.ScaleZ))
                SetUsability(z, value);
            // Plane handles pass false as the third argument, unlike the arrows.
            if ((xy != null) && opts.Contains(Manipulator3DOptions.ScaleXY))
                SetUsability(xy, value, false);
            if ((yz != null) && opts.Contains(Manipulator3DOptions.ScaleYZ))
                SetUsability(yz, value, false);
            if ((xz != null) && opts.Contains(Manipulator3DOptions.ScaleXZ))
                SetUsability(xz, value, false);
            if ((xyz != null) && opts.Contains(Manipulator3DOptions.ScaleXYZ))
                SetUsability(xyz, value);
        }
    }
}
