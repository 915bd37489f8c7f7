/*
 * A rotation-feedback wedge for one axis of a rotate manipulator, built as a non-selectable,
 * tree-hidden R3DWedge. Setting Options or StartPoint re-runs UpdateWedge. UpdateWedge turns the
 * wedge so that its start lines up with the start point around the chosen axis. It also colours
 * the wedge red, green or blue for X, Y or Z.
 */
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public class R3DManipulatorWedge : R3DWedge
    {
        private Manipulator3DOptions _opts;
        /// <summary>
        /// Unit direction of the start point; StartPoint multiplies it by Radius when read.
        /// </summary>
        private Vector3 _start;

        public R3DManipulatorWedge(Manipulator3DOptions opt, IRenderableParams param) : base(0.2f, 0,
            Vector3.Zero, true, param)
        {
            _opts = opt;
            _Selectable = false;
            _SelectionPriority = int.MaxValue;
            __raiseevents = false;
            _TreeNodeVisible = false;
            UpdateWedge();
        }

        public Manipulator3DOptions Options
        {
            get
            {
                return _opts;
            }
            set
            {
                _opts = value;
                UpdateWedge();
            }
        }

        public Vector3 StartPoint
        {
            get
            {
                return _start * Radius;
            }
            set
            {
                // Only the direction is kept, so (0, 3, 0) and (0, 1, 0) produce the same wedge.
                _start = value.ToNormalized();
                UpdateWedge();
            }
        }

        private Vector3 Orientation
        {
            get
            {
                switch (_opts)
                {
                    case Manipulator3DOptions.RotateX:
                        return Vector3.UnitX;
                    case Manipulator3DOptions.RotateY:
                        return Vector3.UnitY;
                    case Manipulator3DOptions.RotateZ:
                        return Vector3.UnitZ;
                    default:
                        // Any option other than RotateX, RotateY or RotateZ yields an invalid
                        // axis, which makes UpdateWedge return early.
                        return Vector3.Invalid;
                }
            }
        }

        private FlexColor WedgeColor
        {
            get
            {
                switch (_opts)
                {
                    case Manipulator3DOptions.RotateX:
                        return new FlexColor(FlexColor.Red, 0.8f);
                    case Manipulator3DOptions.RotateY:
                        return new FlexColor(FlexColor.Green, 0.8f);
                    case Manipulator3DOptions.RotateZ:
                        return new FlexColor(FlexColor.Blue, 0.8f);
                    default:
                        // Non-rotate options keep whatever colour is current.
                        return Color;
                }
            }
        }

        private void UpdateWedge()
        {
            // Skips the update while there is no start point or no rotate axis.
            if (StartPoint.IsZero() || !Orientation.IsValid())
                return;
            // First spins the wedge about Z to the start point's angle from the X axis. It then
            // applies the rotation that takes Z onto the chosen axis. The combined rotation is
            // written only when valid, but the colour is set either way.
            Matrix4 matFrom = Matrix4.FromRotation(Math2D.GetAngleFromXAxis(Point3.Zero, StartPoint) * Vector3.UnitZ);
            Vector3 rot = (Matrix4.FromRotation(Vector3.UnitZ, Orientation) * matFrom).Rotation;
            if (rot.IsValid())
                _SceneNode.Orientation = rot;
            Color = WedgeColor;
        }
    }
}
