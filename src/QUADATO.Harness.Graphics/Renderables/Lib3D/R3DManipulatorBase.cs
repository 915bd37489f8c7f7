/*
 * Small building-block renderables used as the handles of 3D manipulators: arrows, a centre
 * sphere, plane squares and rotation rings. Each derives from ManipulatorBase3DRenderable, which
 * marks it not selectable, hides it from the tree view and turns off event raising. The handles
 * therefore act as parts of their manipulator rather than as scene objects. Each handle builds its
 * geometry in its constructor in small fixed units. It is then turned to its axis or plane with
 * R3DManipulator.GetRotation or GetPlaneRotation.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    internal class ManipulatorBase3DRenderable : R3DBaseTransformRenderable
    {
        /// <summary>
        /// The manipulator option this handle stands for; it is set once in the constructor and
        /// exposed through Options.
        /// </summary>
        private readonly Manipulator3DOptions _Options;
        public ManipulatorBase3DRenderable(Manipulator3DOptions opt, IRenderableParams param) : base(param)
        {
            _Options = opt;
            _Selectable = false;
            // int.MaxValue priority by default; R3DManipulatorSphere replaces it with
            // int.MinValue.
            _SelectionPriority = int.MaxValue;
            __raiseevents = false;
            _TreeNodeVisible = false;
        }

        public Manipulator3DOptions Options { get { return _Options; } }
    }


    internal class R3DManipulatorArrow : ManipulatorBase3DRenderable
    {
        #region Constants
        private const float CYL_RADIUS = 0.01f;
        private const float CON_RADIUS = 0.025f;
        #endregion

        /// <summary>
        /// Axis this arrow points along. The scale manipulator reads it to find the uniform-scale
        /// arrow through ArrowDir.Scale.
        /// </summary>
        internal readonly ArrowDir Direction;
        /// <summary>
        /// Colour saved by SetColor. Invalid means nothing is saved, and ResetColor then does
        /// nothing.
        /// </summary>
        private FlexColor _orig = FlexColor.Invalid;

        public R3DManipulatorArrow(LoadingContext context, ArrowDir direction, Manipulator3DOptions opt, IRenderableParams param) : base(opt, param)
        {
            Direction = direction;
            Vector3 rot = R3DManipulator.GetRotation(direction); //rotation only!
            __raiseevents = false;
            // Shaft and head are built along +Z. The cylinder node sits at z 0.1 with length scale
            // 0.2 and radius CYL_RADIUS; the cone sits at z 0.3 with length scale 0.075 and radius
            // CON_RADIUS. The parent node's orientation, set last, turns both to the arrow's axis.
            SceneNode cyl = SceneNode.CreateNewNode("cyl", context);
            cyl.Renderable.TransferSelection = true;
            cyl.SetMatrix(new Vector3(0, 0, 0.1f), Vector3.Zero, new Vector3(CYL_RADIUS, CYL_RADIUS, 0.2f));
            cyl.Geometries.Add(new Graphics.Geometrics.Geometries.Base.CylinderGeometry());
            cyl.IsVisible = true;
            SceneNode cone = SceneNode.CreateNewNode("cone", context);
            cone.Renderable.TransferSelection = true;
            cone.SetMatrix(new Vector3(0, 0, 0.3f), Vector3.Zero, new Vector3(CON_RADIUS, CON_RADIUS, 0.075f));
            cone.Geometries.Add(new Graphics.Geometrics.Geometries.Base.ConeGeometry());
            cone.IsVisible = true;
            _SceneNode.SubNodes.AddRange(cyl, cone);
            _SceneNode.Orientation = rot;
        }

        /// <summary>
        /// Saving the current colour before changing it lets ResetColor restore it. A second
        /// SetColor without a reset in between saves the temporary colour instead.
        /// </summary>
        public void SetColor(FlexColor c) { _orig = Color; Color = c; }
        public void ResetColor()
        {
            if(!_orig.IsValid()) return;
            Color = _orig;
        }

        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();
            // Pushes the arrow's style to every sub node, so the cylinder and cone follow style
            // changes made on the arrow itself.
            Node.AllSubNodes().ForEach(n =>n.Style = Style);
        }
    }


    internal class R3DManipulatorSphere : ManipulatorBase3DRenderable
    {
        public R3DManipulatorSphere(Manipulator3DOptions opt, IRenderableParams param) : base(opt, param)
        {
            // Lowest possible priority, in place of the base class's int.MaxValue.
            _SelectionPriority = int.MinValue;
            __raiseevents = false;
            var s = SceneNode.CreateNewNode(_SceneNode.LoadingContext);
            _SceneNode.SubNodes.Add(s);
            s.Geometries.Add(new Graphics.Geometrics.Geometries.Base.SphereGeometry());
            s.Scale = new Vector3(0.2f);
            s.Renderable.TransferSelection = true;
            // Takes a clone of CenterPlanes rather than the shared instance itself; the sphere
            // node has a uniform 0.2 scale.
            s.Style = Style.CenterPlanes.Clone();
        }
    }

    internal class R3DManipulatorPlane : ManipulatorBase3DRenderable
    {
        internal readonly PlaneType PlaneType;

        public R3DManipulatorPlane(PlaneType plane, Manipulator3DOptions opt, IRenderableParams param) : base(opt, param)
        {
            this.PlaneType = plane;
            __raiseevents = false;
            var rot = Vector3.Zero;
            Vector3 pos = Vector3.Zero;
            rot = R3DManipulator.GetPlaneRotation(plane);
            // Offsets the square along the plane's two axes only; any other PlaneType leaves the
            // offset at zero.
            switch (plane)
            {
                case PlaneType.XY:
                    pos = new Vector3(1, 1, 0);
                    break;
                case PlaneType.YZ:
                    pos = new Vector3(0, 1, 1);
                    break;
                case PlaneType.XZ:
                    pos = new Vector3(1, 0, 1);
                    break;
            }
            // Plane handles cannot be rotated or scaled.
            DisabledActions = RenderableActionType.Rotate | RenderableActionType.Scale;
            Node.Geometries.Add(new Graphics.Geometrics.Geometries.Base.PlaneEdgeGeometry());
            float size = 0.15f;
            // With size 0.15 the centre lands 0.075 along each plane axis; for example, XY gives
            // (0.075, 0.075, 0).
            Node.SetMatrix(pos * (size / 2), rot, new Vector3(size));
        }
    }


    internal class R3DManipulatorTorus : ManipulatorBase3DRenderable
    {
        #region Constants

        /// <summary>
        /// Base ring radius. The constructor's inc argument is added to it, so rings built with inc
        /// of -0.015 and 0.015 get radii 0.185 and 0.215.
        /// </summary>
        public const float MAJOR_RADIUS = 0.2f;
        private const float MINOR_RADIUS = 0.01f;

        #endregion

        internal readonly ArrowDir Direction;
        /// <summary>
        /// Stored as given; nothing in this class reads it.
        /// </summary>
        public int Flag;

        public R3DManipulatorTorus(ArrowDir dir, Manipulator3DOptions opt, float inc, int flag, IRenderableParams param) : base(opt, param)
        {
            Direction = dir;
            var rot = R3DManipulator.GetRotation(dir);
            __raiseevents = false;
            Flag = flag;
            _SceneNode.Geometries.Add(
                new Graphics.Geometrics.Geometries.Volumetric.TorusGeometryMaxQuality(MAJOR_RADIUS + inc, MINOR_RADIUS));
            _SceneNode.Orientation = rot;
            _SceneNode.IsVisible = true;
        }
    }
}
