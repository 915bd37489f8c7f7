/*
 * Builds interactive 3D manipulator gizmos: translation arrows and planes, and rotation tori that
 * show the swept angle. Each gizmo's Init first creates one "scaleholder" subnode, then adds its
 * handles to that subnode's renderable. Handles report hover through Highlighted and DeHighlighted
 * events, which write the hovered handle's option into the shared _options field (and the torus
 * Flag), read back through Options. SetAxisUsability turns an axis mask into enable and disable
 * option lists. Each subclass's SetUsability override then finds its handles by direction or plane
 * type and toggles their visibility and interactivity.
 */
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// Shared internal styles with per-axis colours for handles. The Circle styles are translucent
    /// at alpha 0.3 and carry a matching edge colour; arrows use them in their scale variant, and
    /// planes use them always.
    /// </summary>
    internal class ManipulatorStyles
    {
        public ManipulatorStyles()
        {
        }
        public static Style Manipulator_Violet = new Style("_Manipulator_Violet_")
        {
            IsInternalStyle = true,
            Diffuse = FlexColor.Violet
        };

        public static Style Manipulator_torusXI = new Style("_Manipulator_torusXI_")
        {
            IsInternalStyle = true,
            Diffuse = FlexColor.FromRGB255(70, 0, 0),
        };

        public static Style Manipulator_torusXO = new Style("_Manipulator_torusXO_")
        {
            IsInternalStyle = true,
            Diffuse = FlexColor.Red
        };

        public static Style Manipulator_torusYI = new Style("_Manipulator_torusYI_")
        {
            IsInternalStyle = true,
            Diffuse = FlexColor.FromRGB255(0, 30, 0),
        };

        public static Style Manipulator_torusYO = new Style("_Manipulator_torusYO_")
        {
            IsInternalStyle = true,
            Diffuse = FlexColor.Green
        };

        public static Style Manipulator_torusZ = new Style("_Manipulator_torusZ_")
        {
            IsInternalStyle = true,
            Diffuse = FlexColor.Blue
        };

        public static Style Manipulator_CircleX = new Style("_Manipulator_CircleX_")
        {
            IsInternalStyle = true,
            Alpha = 0.3f,
            Diffuse = FlexColor.Red,
            EdgeColor = FlexColor.Red
        };

        public static Style Manipulator_CircleY = new Style("_Manipulator_CircleY_")
        {
            IsInternalStyle = true,
            Alpha = 0.3f,
            Diffuse = FlexColor.Green,
            EdgeColor = FlexColor.Green
        };

        public static Style Manipulator_CircleZ = new Style("_Manipulator_CircleZ_")
        {
            IsInternalStyle = true,
            Alpha = 0.3f,
            Diffuse = FlexColor.Blue,
            EdgeColor = FlexColor.Blue
        };
    }

    public abstract class R3DManipulator : BaseManipulator_New
    {
        /// <summary>
        /// Option of the handle currently under the pointer, or None when no handle is highlighted.
        /// Highlight callbacks write it, and Options exposes it.
        /// </summary>
        [NonSerialized] protected Manipulator3DOptions _options;

        public abstract void SetUsability(List<Manipulator3DOptions> opts, bool value);
        protected R3DManipulator(IRenderableParams param) : base(param)
        {
        }

        /// <summary>
        /// Runs before any subclass adds handles. Subclass Init methods call this first and then
        /// read _SceneNode.SubNodes[0] as the holder, so the scaleholder node must be the first
        /// subnode added.
        /// </summary>
        protected override void Init(IRenderableParams param)
        {
            base.Init(param);
            _options = Manipulator3DOptions.None;

            // Add subnode for later rotation of the side arrows and planes
            SceneNode node = SceneNode.CreateNewNode("scaleholder", _SceneNode.LoadingContext);
            node.RenderableType = RENDERABLE_TYPE.r_base;
            // MaskedScale is set on the holder so the flag applies to every handle placed under
            // it.
            node.Flags |= SceneNodeFlags.MaskedScale;
            var rendNew = node.Renderable;

            _SceneNode.SubNodes.Add(node);
        }

        public Manipulator3DOptions Options => _options;
        
        #region SetUsability
        /// <summary>
        /// Visibility and interactivity are tied together: a hidden handle can't be selected or
        /// highlighted, and a shown one always can.
        /// </summary>
        internal void SetUsability(ManipulatorBase3DRenderable rnd, bool value)
        {
            var rd = rnd;
            rd.Visible = rnd.Selectable = rnd.Highlightable = value;
        }

        /// <summary>
        /// Visibility is set apart from interaction, so a handle can be shown but inert, as
        /// scale-variant arrows are.
        /// </summary>
        internal void SetUsability(ManipulatorBase3DRenderable rnd, bool value, bool highlightSelect)
        {
            rnd.Visible = value;
            rnd.Selectable = rnd.Highlightable = highlightSelect;
        }
        #endregion

        #region Shared methods
        /// <summary>
        /// Sorts every option into enabled or disabled from the three axis flags. A single-axis
        /// translate needs only its own axis. Planar translates, scales and rotations need both
        /// axes of their plane; RotateZ, for instance, needs x and y because it turns within the XY
        /// plane. Example: x=true, y=true, z=false enables TranslateX, TranslateY, TranslateXY,
        /// RotateZ and ScaleXY, and disables the other seven. Each subclass's SetUsability acts
        /// only on the options it has handles for and ignores the rest.
        /// </summary>
        public void SetAxisUsability(bool x = true, bool y = true, bool z = true)
        {
            var onAxes = new List<Manipulator3DOptions>();
            var others = new List<Manipulator3DOptions>();

            (x ? onAxes : others).Add(Manipulator3DOptions.TranslateX);
            (y ? onAxes : others).Add(Manipulator3DOptions.TranslateY);
            (z ? onAxes : others).Add(Manipulator3DOptions.TranslateZ);
            (x && y ? onAxes : others).Add(Manipulator3DOptions.TranslateXY);
            (y && z ? onAxes : others).Add(Manipulator3DOptions.TranslateYZ);
            (x && z ? onAxes : others).Add(Manipulator3DOptions.TranslateXZ);

            (x && y ? onAxes : others).Add(Manipulator3DOptions.RotateZ);
            (y && z ? onAxes : others).Add(Manipulator3DOptions.RotateX);
            (x && z ? onAxes : others).Add(Manipulator3DOptions.RotateY);

            (x && y ? onAxes : others).Add(Manipulator3DOptions.ScaleXY);
            (y && z ? onAxes : others).Add(Manipulator3DOptions.ScaleYZ);
            (x && z ? onAxes : others).Add(Manipulator3DOptions.ScaleXZ);

            // The two lists never share an entry, so the order of the enable and disable passes
            // does not change the result.
            SetUsability(onAxes, true);
            SetUsability(others, false);
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Returns a rotation vector of quarter turns about the unit axes. X turns +π/2 about Y,
        /// and Y turns −π/2 about X. Scale gets the orientation that maps UnitZ toward (−1,−1,1).
        /// ArrowDir.Z and any other value get Vector3.Zero.
        /// </summary>
        public static Vector3 GetRotation(ArrowDir dir)
        {
            var trafoConstant = (float)(Math.PI / 2);
            var dirrot = Vector3.Zero;

            switch (dir)
            {
                case ArrowDir.X:
                    dirrot = Vector3.UnitY * trafoConstant;
                    break;

                case ArrowDir.Y:
                    dirrot = Vector3.UnitX * -trafoConstant;
                    break;

                case ArrowDir.Scale:
                    dirrot = R3DBaseTransformRenderable.GetOrientation(new Vector3(-1f, -1f, 1f), Vector3.UnitZ);
                    break;
            }
            return dirrot;
        }

        /// <summary>
        /// Plane counterpart of GetRotation: YZ turns −π/2 about Y, XZ turns +π/2 about X, and XY
        /// (like any unlisted value) stays at Vector3.Zero.
        /// </summary>
        public static Vector3 GetPlaneRotation(PlaneType plane)
        {
            var trafoConstant = (float)(Math.PI / 2);
            var dirrot = Vector3.Zero;

            switch (plane)
            {
                case PlaneType.YZ:
                    dirrot = Vector3.UnitY * -trafoConstant;
                    break;

                case PlaneType.XZ:
                    dirrot = Vector3.UnitX * trafoConstant;
                    break;

                case PlaneType.XY:
                    break;
            }
            return dirrot;
        }
        #endregion
    }

    public class R3DTranslateManipulator : R3DManipulator
    {
        /// <summary>
        /// base.Init here binds to R3DManipulator.Init, not to this class's override. Calling it
        /// builds only the scaleholder node and resets _options, without creating arrows or planes.
        /// </summary>
        protected void R3DManipulator_Init(IRenderableParams p)
        {
            base.Init(p);
        }
        public R3DTranslateManipulator(IRenderableParams param) : base(param)
        {
        }

        protected override void Init(IRenderableParams param)
        {
            // Must run first so SubNodes[0] exists when the holder is read on the next line.
            base.Init(param);

            var holder = _SceneNode.SubNodes[0].Renderable;
            InitArrows(holder, new Manipulator3DOptions[] { Manipulator3DOptions.TranslateX, Manipulator3DOptions.TranslateY, Manipulator3DOptions.TranslateZ }, param);
            // InitPlanes reads its array as XY, XZ, YZ, in that order. This is not the order
            // SetUsability uses for its out parameters.
            InitPlanes(holder, new Manipulator3DOptions[] { Manipulator3DOptions.TranslateXY, Manipulator3DOptions.TranslateXZ, Manipulator3DOptions.TranslateYZ }, param);
        }

        #region Private methods

        /// <summary>
        /// Reads opts[0], opts[1] and opts[2] as the X, Y and Z arrows, so the array needs at least
        /// three entries. When an entry is the scale variant for its axis, that arrow becomes
        /// non-interactive and takes the translucent circle style. A fourth entry adds a violet
        /// uniform-scale arrow (ArrowDir.Scale); any entries past four are ignored.
        /// </summary>
        protected void InitArrows(BaseRenderable_New r, Manipulator3DOptions[] opts, IRenderableParams p)
        {
            var arrX = new R3DManipulatorArrow(_SceneNode.LoadingContext, ArrowDir.X, opts[0], p) { Name = "Arrow X", ColorNamed = FlexNamedColor.Red };
            if (opts[0] == Manipulator3DOptions.ScaleX)
            {
                arrX.Selectable = arrX.Highlightable = false;
                arrX.Style = ManipulatorStyles.Manipulator_CircleX;
            }
            var arrY = new R3DManipulatorArrow(_SceneNode.LoadingContext, ArrowDir.Y, opts[1], p) { Name = "Arrow Y", ColorNamed = FlexNamedColor.Green };
            if (opts[1] == Manipulator3DOptions.ScaleY)
            {
                arrY.Selectable = arrY.Highlightable = false;
                arrY.Style = ManipulatorStyles.Manipulator_CircleY;
            }
            var arrZ = new R3DManipulatorArrow(_SceneNode.LoadingContext, ArrowDir.Z, opts[2], p) { Name = "Arrow Z", ColorNamed = FlexNamedColor.Blue };
            if (opts[2] == Manipulator3DOptions.ScaleZ)
            {
                arrZ.Selectable = arrZ.Highlightable = false;
                arrZ.Style = ManipulatorStyles.Manipulator_CircleZ;
            }

            // Hovering an arrow stores its option in _options; leaving any arrow clears _options
            // to None.
            arrX.Highlighted += Arrow_Selected;
            arrY.Highlighted += Arrow_Selected;
            arrZ.Highlighted += Arrow_Selected;
            arrX.DeHighlighted += Arrow_DeSelected;
            arrY.DeHighlighted += Arrow_DeSelected;
            arrZ.DeHighlighted += Arrow_DeSelected;

            r.Add(arrX);
            r.Add(arrY);
            r.Add(arrZ);

            if (opts.Length == 4)
            {
                var arrW = new R3DManipulatorArrow(_SceneNode.LoadingContext, ArrowDir.Scale, opts[3], p) { Name = "Arrow W" };
                arrW.Style = ManipulatorStyles.Manipulator_Violet;
                arrW.Highlighted += Arrow_Selected;
                arrW.DeHighlighted += Arrow_DeSelected;
                // Clears every disabled action on the uniform-scale arrow. The three axis arrows
                // keep their defaults.
                arrW.DisabledActions = RenderableActionType.None;
                r.Add(arrW);
            }
        }

        /// <summary>
        /// Each plane is coloured after its normal axis: XY uses the Z (blue) style, XZ the Y
        /// style, and YZ the X style. Scale-variant planes are made non-interactive.
        /// </summary>
        protected void InitPlanes(BaseRenderable_New r, Manipulator3DOptions[] opts, IRenderableParams p)
        {
            var plXY = new R3DManipulatorPlane(PlaneType.XY, opts[0], p) { Name = "Plane XY" };
            plXY.Style = ManipulatorStyles.Manipulator_CircleZ;
            if (opts[0] == Manipulator3DOptions.ScaleXY)
            {
                plXY.Selectable = plXY.Highlightable = false;
            }
            // Planes start hidden. They appear only when SetUsability later enables their
            // translate option, for example through SetAxisUsability.
            plXY.Visible = false;

            var plXZ = new R3DManipulatorPlane(PlaneType.XZ, opts[1], p) { Name = "Plane XZ" };
            plXZ.Style = ManipulatorStyles.Manipulator_CircleY;
            if (opts[1] == Manipulator3DOptions.ScaleXZ)
            {
                plXZ.Selectable = plXZ.Highlightable = false;
            }
            plXZ.Visible = false;

            var plYZ = new R3DManipulatorPlane(PlaneType.YZ, opts[2], p) { Name = "Plane YZ" };
            plYZ.Style = ManipulatorStyles.Manipulator_CircleX;
            if (opts[2] == Manipulator3DOptions.ScaleYZ)
            {
                plYZ.Selectable = plYZ.Highlightable = false;
            }
            plYZ.Visible = false;

            r.Add(plXY);
            r.Add(plXZ);
            r.Add(plYZ);

            plXY.Highlighted += Plane_Selected;
            plXZ.Highlighted += Plane_Selected;
            plYZ.Highlighted += Plane_Selected;
            plXY.DeHighlighted += Plane_DeSelected;
            plXZ.DeHighlighted += Plane_DeSelected;
            plYZ.DeHighlighted += Plane_DeSelected;
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// The sender must be an R3DManipulatorArrow; any other sender makes the cast give null and
        /// the property read throw.
        /// </summary>
        protected void Arrow_Selected(object sender, EventArgs e)
        {
            _options = (sender as R3DManipulatorArrow).Options;
        }

        protected void Arrow_DeSelected(object sender, EventArgs e)
        {
            // Clears the selection whatever arrow raised the event.
            _options = Manipulator3DOptions.None;
        }

        /// <summary>
        /// The sender must be an R3DManipulatorPlane, for the same reason as in Arrow_Selected.
        /// </summary>
        protected void Plane_Selected(object sender, EventArgs e)
        {
            _options = (sender as R3DManipulatorPlane).Options;
        }

        protected void Plane_DeSelected(object sender, EventArgs e)
        {
            _options = Manipulator3DOptions.None;
        }
        #endregion

        #region Color related Methods
        /// <summary>
        /// Colours only the first arrow among Children whose option matches, then stops. If no
        /// arrow matches, nothing changes.
        /// </summary>
        public void SetArrowColor(Manipulator3DOptions arrow, FlexColor c)
        {
            var ch = Children.OfType<R3DManipulatorArrow>();
            foreach (var child in ch)
            {
                if (child.Options == arrow)
                {
                    child.SetColor(c);
                    return;
                }
            }
        }

        /// <summary>
        /// Restores the colour of every arrow found among Children, not only the one changed by
        /// SetArrowColor.
        /// </summary>
        public void ResetArrowColor()
        {
            var ch = Children.OfType<R3DManipulatorArrow>();
            foreach (var child in ch)
            {
                child.ResetColor();
            }
        }
        #endregion

        #region Sorting / Sortieren
        /// <summary>
        /// Acts only on the six translate options, and only on handles that SortChildren found.
        /// Other options in the list and missing handles are skipped. The bool result of
        /// SortChildren is not checked, so a partial set of handles still gets updated.
        /// </summary>
        public override void SetUsability(List<Manipulator3DOptions> opts, bool value)
        {
            SortChildren(out var arrX, out var arrY, out var arrZ, out var plXY, out var plYZ, out var plXZ);

            //translations
            if (arrX != null && opts.Contains(Manipulator3DOptions.TranslateX))
            {
                SetUsability(arrX, value);
            }
            if (arrY != null && opts.Contains(Manipulator3DOptions.TranslateY))
            {
                SetUsability(arrY, value);
            }
            if (arrZ != null && opts.Contains(Manipulator3DOptions.TranslateZ))
            {
                SetUsability(arrZ, value);
            }

            if (plXY != null && opts.Contains(Manipulator3DOptions.TranslateXY))
            {
                SetUsability(plXY, value);
            }
            if (plYZ != null && opts.Contains(Manipulator3DOptions.TranslateYZ))
            {
                SetUsability(plYZ, value);
            }
            if (plXZ != null && opts.Contains(Manipulator3DOptions.TranslateXZ))
            {
                SetUsability(plXZ, value);
            }
        }

        /// <summary>
        /// Walks every renderable below the scene node and sorts arrows by Direction and planes by
        /// PlaneType. A later match overwrites an earlier one. The ArrowDir.Scale arrow fits no
        /// case and is never returned. Returns true only when all six slots are filled.
        /// </summary>
        internal bool SortChildren(out R3DManipulatorArrow arrX, out R3DManipulatorArrow arrY, out R3DManipulatorArrow arrZ,
            out R3DManipulatorPlane plXY, out R3DManipulatorPlane plYZ, out R3DManipulatorPlane plXZ)
        {
            arrX = arrY = arrZ = null;
            plXY = plYZ = plXZ = null;

            foreach (var child in _SceneNode.AllSubNodes().Select(n => n.Renderable))
            {
                if (child.ObjectIs<R3DManipulatorArrow>())
                {
                    var ch = (R3DManipulatorArrow)child;
                    switch (ch.Direction)
                    {
                        case ArrowDir.X:
                            arrX = ch; break;

                        case ArrowDir.Y:
                            arrY = ch; break;

                        case ArrowDir.Z:
                            arrZ = ch; break;
                    }
                }
                if (child.ObjectIs<R3DManipulatorPlane>())
                {
                    var ch = (R3DManipulatorPlane)child;
                    switch (ch.PlaneType)
                    {
                        case PlaneType.XY:
                            plXY = ch; break;

                        case PlaneType.YZ:
                            plYZ = ch; break;

                        case PlaneType.XZ:
                            plXZ = ch; break;
                    }
                }
            }
            return arrX != null && arrY != null && arrZ != null
                && plXY != null && plYZ != null && plXZ != null;
        }
        #endregion
    }

    public abstract class R3DBaseRotateManipulator : R3DManipulator
    {
        /// <summary>
        /// Wedge that draws the current swept rotation angle. It starts with EndAngle 0 and is
        /// hidden and shown by HideAngle and ShowAngle.
        /// </summary>
        protected R3DManipulatorWedge _angularDisplay;
        /// <summary>
        /// Optional text label for the angle. It exists only while ShowAngleInTextField is true and
        /// is attached to the holder node's geometries.
        /// </summary>
        private TextGeometryFixed _text;

        /// <summary>
        /// Needs Init to have run, since the setter reads SubNodes[0]. Setting it to its current
        /// value does nothing. Turning it on adds a "0 °" label at the origin. Turning it off
        /// detaches and disposes the label, and a later enable builds a new one.
        /// </summary>
        public bool ShowAngleInTextField
        {
            get => _text != null;
            set
            {
                var node = _SceneNode.SubNodes[0];
                if (value && _text == null)
                {
                    _text = new TextGeometryFixed("0 °", new Point3(0, 0, 0), 0);
                    node.Geometries.Add(_text);
                }

                if (!value && _text != null)
                {
                    node.Geometries.Remove(_text);
                    _text.Dispose();
                    _text = null;
                }
            }
        }

        protected R3DBaseRotateManipulator(IRenderableParams param) : base(param)
        {
        }

        protected override void Init(IRenderableParams param)
        {
            base.Init(param);

            var holder = _SceneNode.SubNodes[0].Renderable;

            // The wedge's option starts at None; ShowAngle later copies in the active rotate
            // option.
            _angularDisplay = new R3DManipulatorWedge(Manipulator3DOptions.None, param);
            _angularDisplay.EndAngle = 0;
            holder.Add(_angularDisplay);

            ShowAngleInTextField = false;
        }

        /// <summary>
        /// Value copied from the highlighted torus, reset to 0 when highlight ends.
        /// </summary>
        public int Flag { get; private set; }

        public void HideAngle()
        {
            _angularDisplay.Visible = false;
        }

        /// <summary>
        /// Maps the anchor into the wedge's plane for the active rotation option, and takes the
        /// matching component of angle. Example: RotateX with anchor (1,2,3) gives start point
        /// (−3,2,0) and end angle angle.x. The start point read from the wedge is only a
        /// placeholder. Each rotate case replaces it, and in the default case the angle of 0 hides
        /// the wedge, so the placeholder is never applied.
        /// </summary>
        public void ShowAngle(Point3 anchor, Vector3 angle)
        {
            var startzero = (Point3)_angularDisplay.StartPoint;
            float endradian;
            switch (Options)
            {
                case Manipulator3DOptions.RotateX:
                    startzero = new Point3(-anchor.z, +anchor.y, 0);
                    endradian = angle.x;
                    break;

                case Manipulator3DOptions.RotateY:
                    startzero = new Point3(+anchor.x, -anchor.z, 0);
                    endradian = angle.y;
                    break;

                case Manipulator3DOptions.RotateZ:
                    startzero = new Point3(+anchor.x, +anchor.y, 0);
                    endradian = angle.z;
                    break;

                default:
                    endradian = 0;
                    break;
            }
            // Angles within 1e-5 rad of zero, and any option that isn't a rotation, hide the wedge
            // instead of drawing it.
            if (!endradian.IsCloseToZero(1e-5f))
            {
                _angularDisplay.StartPoint = (Vector3)startzero;
                _angularDisplay.EndAngle = endradian;
                _angularDisplay.Options = Options;
                _angularDisplay.Visible = true;
                if (ShowAngleInTextField)
                {
                    // Converts to degrees, rounded to two places. For example, 0.5 rad shows as
                    // "28.65 °".
                    _text.Text = AngleUtils.RadiansToDegrees(endradian).Round(2) + " °";
                }
            }
            else
            {
                HideAngle();
            }
        }

        #region Callback

        /// <summary>
        /// Stores both the option and the Flag of the hovered torus. The sender must be an
        /// R3DManipulatorTorus.
        /// </summary>
        protected void Torus_Selected(object sender, EventArgs e)
        {
            _options = (sender as R3DManipulatorTorus).Options;
            Flag = (sender as R3DManipulatorTorus).Flag;
        }

        /// <summary>
        /// Clears both values whatever torus raised the event.
        /// </summary>
        protected void Torus_DeSelected(object sender, EventArgs e)
        {
            _options = Manipulator3DOptions.None;
            Flag = 0;
        }
        #endregion
    }

    public class R3DRotateManipulator : R3DBaseRotateManipulator
    {
        public R3DRotateManipulator(IRenderableParams param) : base(param) { }

        /// <summary>
        /// Base Init must run first, so the holder and the wedge exist before the tori are added.
        /// </summary>
        protected override void Init(IRenderableParams p)
        {
            base.Init(p);

            InitToruses(p);
        }

        #region Private methods

        /// <summary>
        /// Builds one torus per axis, each with its RotateX, RotateY or RotateZ option, under the
        /// holder renderable, and wires its highlight events into the torus callbacks.
        /// </summary>
        protected void InitToruses(IRenderableParams p)
        {
            var circX = new R3DManipulatorTorus(ArrowDir.X, Manipulator3DOptions.RotateX, 0, 0, p) { Name = "Torus X", ColorNamed = FlexNamedColor.Red };
            var circY = new R3DManipulatorTorus(ArrowDir.Y, Manipulator3DOptions.RotateY, 0, 0, p) { Name = "Torus Y", ColorNamed = FlexNamedColor.Green };
            var circZ = new R3DManipulatorTorus(ArrowDir.Z, Manipulator3DOptions.RotateZ, 0, 0, p) { Name = "Torus Z", ColorNamed = FlexNamedColor.Blue };

            var holder = _SceneNode.SubNodes[0].Renderable;

            holder.Add(circX);
            holder.Add(circY);
            holder.Add(circZ);

            circX.Highlighted += Torus_Selected;
            circY.Highlighted += Torus_Selected;
            circZ.Highlighted += Torus_Selected;
            circX.DeHighlighted += Torus_DeSelected;
            circY.DeHighlighted += Torus_DeSelected;
            circZ.DeHighlighted += Torus_DeSelected;
        }
        #endregion

        #region Sorting / Sortieren
        /// <summary>
        /// Acts only on RotateX, RotateY and RotateZ, and only on tori that SortChildren found.
        /// Translate and scale options in the list are ignored.
        /// </summary>
        public override void SetUsability(List<Manipulator3DOptions> opts, bool value)
        {
            SortChildren(out var torX, out var torY, out var torZ);

            //Torus
            if (torX != null && opts.Contains(Manipulator3DOptions.RotateX))
            {
                SetUsability(torX, value);
            }
            if (torY != null && opts.Contains(Manipulator3DOptions.RotateY))
            {
                SetUsability(torY, value);
            }
            if (torZ != null && opts.Contains(Manipulator3DOptions.RotateZ))
            {
                SetUsability(torZ, value);
            }
        }

        /// <summary>
        /// Picks tori below the scene node by Direction, and a later torus with the same direction
        /// replaces an earlier one. Returns true only when all three axes are found; SetUsability
        /// does not check the result.
        /// </summary>
        private bool SortChildren(out R3DManipulatorTorus circX, out R3DManipulatorTorus circY, out R3DManipulatorTorus circZ)
        {
            circX = circY = circZ = null;
            var ch = _SceneNode.AllSubNodes().Select(n => n.Renderable).OfType<R3DManipulatorTorus>();
            foreach (var child in ch)
            {
                switch (child.Direction)
                {
                    case ArrowDir.X:
                        circX = child; break;

                    case ArrowDir.Y:
                        circY = child; break;

                    case ArrowDir.Z:
                        circZ = child; break;
                }
            }
            return circX != null && circY != null && circZ != null;
        }
        #endregion
    }
}
