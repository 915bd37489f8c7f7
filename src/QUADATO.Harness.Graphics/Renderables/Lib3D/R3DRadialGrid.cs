/*
 * Radial grid renderable made of concentric circles spaced CircleDistance apart, crossed by
 * RayCount rays. It is placed and oriented through its scene node and offers a snap point at every
 * crossing. Its settings live in a RadialGridGeometry, and each setter writes to it and then
 * rebuilds the key points. CreateKeyPoints appends the output of GenerateGridPoints.
 * PrepareKeyPoints maps the mouse into the grid's local frame, picks four candidate grid points by
 * angle and distance, and returns the nearest one. Values stored under older field names are fed
 * back through callbacks registered in Init.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// A radial Grid.
    /// </summary>
    /// <version>1.5.0</version>
    [Serializable]
    [SerializedClass("r3_rgrid")]
    public class R3DRadialGrid : R3DBaseTransformRenderable, IPlanar, IDynamicKeypoints
    {
        /// <summary>
        /// Of these legacy-named fields, only _rayCount, _radius and _circDist are read in this
        /// class, and only by CreateGeometries when it has to build a fresh geometry.
        /// </summary>
        [Serialized("rayCount")] // not necessary but beacuse of serialization in HarnessDrawing_v1.3.x
        private int _rayCount;
        [Serialized("center")] // not necessary but beacuse of serialization in HarnessDrawing_v1.3.x
        private Point3 _center;

        [Serialized("firstPoint")] // not necessary but beacuse of serialization in HarnessDrawing_v2.0.x
        private Point3 _firstPoint;

        [Serialized("pts")] // not necessary but beacuse of serialization in HarnessDrawing_v2.0.x
        private Point3List _pts;

        [Serialized("ori")] // not necessary but beacuse of serialization in HarnessDrawing_v1.5.x
        private Vector3 _orientation;

        [Serialized("ra")]
        protected ValueHolder _radius;

        [Serialized("circdist")]
        protected ValueHolder _circDist;

        private RadialGridGeometry _geom;


        /// <summary>
        /// Upper bound applied by the RayCount setter; it is public static and not readonly, so
        /// callers can change it.
        /// </summary>
        public static int MAX_RAYS = 360;
        public static int MAX_CRCS = 100;


        /// <summary>
        /// Runs only Init; it sets no geometry values, transform or style.
        /// </summary>
        protected R3DRadialGrid()
        {
            Init();
        }


        /// <summary>
        /// Steps run in order: Init, circle distance, ray count, transform, radius, style, and
        /// finally registration.
        /// </summary>
        public R3DRadialGrid(Point3 center, Vector3 orientation, float radius, float circleDistance, int rayCount, IRenderableParams param)
            : base(param)
        {
            Init();
                     
            // A negative distance is mirrored and zero becomes 0.01, so later divisions by
            // CircleDistance in Radius and PrepareKeyPoints never divide by zero.
            _geom.CircleDistance = MathUtils.Abs(circleDistance);
            if (_geom.CircleDistance == 0.0f) _geom.CircleDistance = 0.01f;
            // The setter clamps the value: 2 becomes 4 and 500 becomes MAX_RAYS.
            this.RayCount = rayCount;

            _SceneNode.Translation = center;
            _SceneNode.Orientation = orientation;

            // Radius must follow CircleDistance because its setter divides by the circle distance.
            // For example, radius 5 with distance 2 gives a CircleCount of (int)2.5 + 1 = 3.
            Radius = radius;

            Style = GetStyleByColor(new FlexColor(Geometrics.Style.LibraryGrids.Color.Value, Geometrics.Style.LibraryGrids.Alpha.Value));
            
            Register();
        }


        /// <summary>
        /// Shared by both constructors. It switches on immediate own key-point calculation and sets
        /// a localized default name when none is set. It also registers, for each legacy field
        /// name, a callback that writes the supplied value into the matching field.
        /// </summary>
        private void Init()
        {
            DelayedKeyPoints = false;
            OwnCalculateKeyPoints = true;

            if (String.IsNullOrEmpty(_Name))
                _Name = LRS.Instance["Graphics", "R3DRadialGrid", "Radial Grid"];

            this.AddRemovedField("_rayCount", typeof(int), delegate(object value) { _rayCount = (int)value; });
            this.AddRemovedField("_center", typeof(Point3), delegate(object value) { _center = (Point3)value; });
            this.AddRemovedField("_firstPoint", typeof(Point3), delegate(object value) { _firstPoint = (Point3)value; });
            this.AddRemovedField("_pts", typeof(Point3List), delegate(object value) { _pts = (Point3List)value; });
            this.AddRemovedField("_orientation", typeof(Vector3), delegate(object value) { _orientation = (Vector3)value; });
            this.AddRemovedField("_radius", typeof(ValueHolder), delegate(object value) { _radius = (ValueHolder)value; });
            this.AddRemovedField("_circDist", typeof(ValueHolder), delegate(object value) { _circDist = (ValueHolder)value; });
        }


        /// <summary>
        /// Keeps an already assigned _geom; otherwise it takes the first RadialGridGeometry on the
        /// scene node, or null when there is none.
        /// </summary>
        protected override void SetUpGeometries()
        {
            if (_geom != null) return;

            _geom = _SceneNode.Geometries.ExactType<RadialGridGeometry>().FirstOrDefault();
        }
        
        /// <summary>
        /// After the base restores state, the style is rebuilt from the library grid colour and
        /// alpha. Color is then reassigned from _Color so that the stored colour replaces the style
        /// default.
        /// </summary>
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            Style = GetStyleByColor(new FlexColor(Geometrics.Style.LibraryGrids.Color.Value, Geometrics.Style.LibraryGrids.Alpha.Value));
            Color = _Color;
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get
            {
                return RENDERABLE_TYPE.r3_rgrid;
            }
        }

        /// <summary>
        /// The geometry is built once and reused; every property of this class reads and writes
        /// through _geom.
        /// </summary>
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geom == null)
            {
                if (_circDist != null)
                {
                    // The circle count is the radius over the distance, truncated: radius 10 with
                    // distance 3 gives 3 circles.
                    int circleCount = (int)(_radius.NumVal / _circDist.NumVal);
                    _geom = new RadialGridGeometry(_circDist, _rayCount, circleCount, 1);
                }
                else
                {
                    // Without stored settings, a placeholder is used with distance 0.001, 7 rays
                    // and one circle.
                    _geom = new RadialGridGeometry(0.001f, 7, 1, 1);
                }
            }
            yield return _geom;
        }

        #region Properties

        [Editable(
            Name = "pgnCircleDistance",
            Description = "pgdCircleDistance",
            Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.LENGTH)]
        [ForceRefresh()]
        public ValueHolder CircleDistance_VH
        {
            get
            {
                return _geom.CircleDistance_V;
            }
            set
            {
                // Only the sign is dropped here, and the value holder passed in is changed in
                // place before it is stored.
                value.NumVal = Math.Abs(value.NumVal);
                _geom.CircleDistance_V = value;
                CreateKeyPoints();
            }
        }

        [Editable(
            Name = "pgnRayCount",
            Description = "pgdRayCount",
            Category = "pgcAdvanced")]
        [ForceRefresh()]
        public int RayCount
        {
            get { return _geom.WedgeCount; }
            set
            {
                // Values below 4 become 4 and values above MAX_RAYS become MAX_RAYS.
                _geom.WedgeCount = Math.Min(value > 4 ? value : 4, MAX_RAYS);
                CreateKeyPoints();
            }
        }

        /// <summary>
        /// Write-only: no radius is stored, only the derived CircleCount. Changing CircleDistance
        /// later leaves CircleCount as it is, so the outer radius changes with it.
        /// </summary>
        public float Radius
        {
            set
            {
                float radius = MathUtils.Abs(value);
                _geom.CircleCount = (int)(radius / _geom.CircleDistance) + 1;
                CreateKeyPoints();
            }
        }

        public float CircleDistance
        {
            get
            {
                return _geom.CircleDistance;
            }
            set
            {
                _geom.CircleDistance = MathUtils.Abs(value);
                if (_geom.CircleDistance == 0.0f) _geom.CircleDistance = 0.01f;
                CreateKeyPoints();
            }
        }
        #endregion

        #region INormal interface

        /// <summary>
        /// The local Z axis is carried into world space by the node matrix, since the grid lies in
        /// its local XY plane.
        /// </summary>
        public Vector3 PlaneNormal { get { return _SceneNode.Matrix * Vector3.UnitZ; } }
        public Point3 PlaneCenter { get { return Origin; } }

        /// <summary>
        /// Returns the world origin followed by three copies of the point one circle distance along
        /// local X.
        /// </summary>
        public Point3[] Points { get
        {
            Point3 p2 = _SceneNode.Matrix * new Point3(_geom.CircleDistance, 0.0f, 0.0f);

            return new Point3[] { Origin, p2, p2, p2 };
        } }

        /// <summary>
        /// Overridden only to attach the Editable attribute; the getter defers to the base.
        /// </summary>
        [Editable(
            Name = "pgnColor",
            Description = "pgdColor",
            Category = "pgcGeneral")]
        public override RendColor ColorCMD
        {
            get
            {
                return base.ColorCMD;
            }
        }

        #endregion

        #region IDynamicKeyPoints interface
                
        /// <summary>
        /// The local XY plane (normal Z, offset 0) transformed into world space; PrepareKeyPoints
        /// clips the mouse to it.
        /// </summary>
        public Plane FreePlane
        {
            get 
            {
                return GraphicsLibrary.Instance.TransformPlane(new Plane(Vector3.UnitZ, 0.0f), Transform.Matrix); 
            }
        }

        /// <summary>
        /// Grid points go after whatever the base call adds. The grid layout is the center first,
        /// then RayCount points for each circle from the inside out.
        /// </summary>
        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            _KeyPoints.AddRange(GenerateGridPoints());
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            if (_KeyPoints == null)
                CreateKeyPoints();

            List<Point3> gridKp = new List<Point3>(2);
            // The event's clip plane is set to the grid plane before its clip location is read.
            e.ClipPlane = FreePlane;

            // The mouse location in grid-local coordinates, where the grid is centred on the
            // origin in XY.
            Point3 clipLocLocale = Transform.Matrix.Inverse() * e.ClipLoc;
            // Angle of the local position around Z, measured from the X axis, taken from the
            // rotation that maps UnitX onto it.
            float gridPointAngle = Matrix4.FromRotation(Vector3.UnitX, clipLocLocale.ToVector3()).Rotation.Z;
                        
            // Moves the angle into the range 0 to 2π, so −π/2 becomes 3π/2.
            gridPointAngle = (gridPointAngle + MathUtils2D.TwoPI) % MathUtils2D.TwoPI; //correct angle if negative

            float distFromCenter = Math3D.Distance(clipLocLocale, Point3.Zero);
                        
            int[] iInd = new int[4];
            // Inside the first circle, the candidates are the center twice plus the two
            // first-circle points on either side of the angle. With 8 rays at 100°, 8·100/360 + 1
            // = 3.22 gives index 3 (ray at 90°) and (3 % 8) + 1 = 4 (ray at 135°).
            if (distFromCenter < CircleDistance)
            {
                iInd = new int[] { 0, 0, (int)((float)RayCount * gridPointAngle / MathUtils2D.TwoPI + 1.0f), ((int)((float)RayCount * gridPointAngle / MathUtils2D.TwoPI + 1.0f) % RayCount) + 1 };
            }
            else
            {
                // Otherwise the candidates are the two rays around the angle, on the circle inside
                // the mouse and the circle outside it. With distance 2, 8 rays, mouse at 5 and
                // 100°, circleInd becomes 1·8 + 1 = 9. That gives indices 11 and 12 at radius 4,
                // and 19 and 20 at radius 6.
                float radius = _geom.CircleCount * CircleDistance;
                int circleInd = (int)(distFromCenter / CircleDistance) - 1;
                // Beyond the outer radius the step back is one circle more, so the candidates lie
                // on the last two circles. With 3 circles of distance 2 and the mouse at 7, the
                // index is (int)3.5 − 1 − 1 = 1, giving radii 4 and 6.
                if (distFromCenter > radius) circleInd -= 1;

                circleInd = circleInd * RayCount + 1;
                iInd[0] = (int)((float)RayCount * gridPointAngle / MathUtils2D.TwoPI) + circleInd;
                iInd[1] = (int)((float)RayCount * gridPointAngle / MathUtils2D.TwoPI + 1.0f) % RayCount + circleInd;
                iInd[2] = iInd[0] + RayCount;
                iInd[3] = iInd[1] + RayCount;
            }

            // Each index is clamped into the key-point list so that edge cases cannot read past
            // either end.
            for (int i = 0; i < iInd.Length; ++i)
            {
                if (iInd[i] < 0) iInd[i] = 0;
                if (iInd[i] >= _KeyPoints.Count) iInd[i] = _KeyPoints.Count - 1;
            }

            // Keeps the candidate with the smallest squared distance to the mouse; on a tie the
            // earlier candidate wins.
            int gPInd = 0;
            for (int i = 1; i < 4; ++i)
            {
                if (new Vector3(clipLocLocale, _KeyPoints[iInd[i]]).LengthSquared < new Vector3(clipLocLocale, _KeyPoints[iInd[gPInd]]).LengthSquared)
                    gPInd = i;
            }

            gridKp.Add(_KeyPoints[iInd[gPInd]]);

            return gridKp;
        }

        #endregion

        #region Style

        /// <summary>
        /// Delegates to the support-plane helper using the library grid style.
        /// </summary>
        protected override Style GetStyleByColor(FlexColor color)
        {
            return R3DSupportPlane.GetStyleByColor(_SceneNode, Geometrics.Style.LibraryGrids, color);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Hides Material, always shows ColorCMD, and leaves every other name to the base.
        /// </summary>
        public override bool ShowProperty(string name)
        {
            if (name == "Material")
                return false;

            if (name == "ColorCMD")
                return true;

            return base.ShowProperty(name);
        }

        /// <summary>
        /// Generates the grid points in the plane (with rotationAxis as the normal 
        /// of the plane).
        /// </summary>
        private Point3List GenerateGridPoints()
        {
            // Unit directions for the rays. Ray 0 lies along local X and the rest follow
            // counterclockwise in equal steps, for example 45° apart for 8 rays.
            Point3[] pointsByAngle = new Point3[RayCount];
            for (int i = 0; i < RayCount; i++)
            {
                pointsByAngle[i] = 
                    new Point3(
                        MathUtils.Cos((MathUtils2D.TwoPI * i) / RayCount),
                        MathUtils.Sin((MathUtils2D.TwoPI * i) / RayCount),
                        0.0f);
            }

            float lastRadius = this._geom.CircleCount * CircleDistance;

            Point3List gridPts = new Point3List();
            // The center takes index 0, so circle c, ray r sits at index 1 + c·RayCount + r.
            gridPts.Add(Point3.Zero); //center

            for (int i = 0; i < this._geom.CircleCount * RayCount; i++)
            {
                // Integer division makes the radius CircleDistance·(c + 1) for the c-th circle.
                float rCirc = this.CircleDistance * (i / RayCount + 1);
                if (rCirc > lastRadius) rCirc = lastRadius;

                gridPts.Add(pointsByAngle[i % RayCount] * rCirc);
            }

            return gridPts;
        }

        #endregion
    }
}
