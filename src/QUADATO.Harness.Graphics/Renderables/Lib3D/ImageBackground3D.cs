using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Windows.Forms;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// Background image for 3d objects.
    /// Uses the scale parameter of the scenenode to apply image dimensions on geometry.
    /// </summary>
    [SerializedClass("r_imagebgnd3"), Serializable]
    public class ImageBackground3D : BaseTransformRenderable_New, IFlatGeometryIn3D
    {
        #region persistence
        #region serialized properties

        [QUADATO.Harness.Common.Persistence.Serialized("imagename")]
        protected string _imageName;

        [QUADATO.Harness.Common.Persistence.Serialized("width")]
        protected float _width;

        [QUADATO.Harness.Common.Persistence.Serialized("height")]
        protected float _height;

        [QUADATO.Harness.Common.Persistence.Serialized("keepar")]
        protected bool _keepAR;

        [QUADATO.Harness.Common.Persistence.Serialized("origin")]
        protected MathLib.Point3 _origin;

        [QUADATO.Harness.Common.Persistence.Serialized("norm")]
        protected MathLib.Vector3 _norm;

        [QUADATO.Harness.Common.Persistence.Serialized("zrot")]
        protected float _zrot;

        [QUADATO.Harness.Common.Persistence.Serialized("bCol")]
        protected MathLib.Styling.FlexColor _borderColor;

        [QUADATO.Harness.Common.Persistence.Serialized("imBorder")]
        protected bool _useBorder;
        #endregion

        #region Serialization
        [SerializedClass("r_imagebgnd3_data")]
        public class ImageNodeData
        {
            [QUADATO.Harness.Common.Persistence.Serialized("imBorder")]
            public bool UseBorder;

            [QUADATO.Harness.Common.Persistence.Serialized("keepar")]
            public bool KeepAspect = true;
        }
        #endregion

        #endregion
        #region fields
        /// <summary>
        /// Built once and cached. RecreateGeometry resets it, so a new border setting produces the
        /// matching geometry type.
        /// </summary>
        private PlaneGeometry _geom;
        #endregion

        #region constructors

        internal ImageBackground3D()
        {
            _borderColor = MathLib.Styling.FlexColor.DarkBlue;
        }

        public ImageBackground3D(bool register, IRenderableParams param) : base(param)
        {
            if (register) Register();
        }
        #endregion

        #region public properties

        /// <summary>
        /// Width of the image in x-axis direction
        /// </summary>
        public float Width
        {
            get => _SceneNode.Scale.x;
            set
            {
                // With KeepAspectRatio, the height follows the bitmap ratio. A ratio of 2 and a
                // width of 4 give a height of 2. Scale Z is always 1.
                var h = Height;
                if (KeepAspectRatio)
                    h = value * (1 / Width2HeightRatio);
                _SceneNode.Scale = new Vector3(value, h, 1);
            }
        }

        /// <summary>
        /// Height of the image in y-axis direction
        /// </summary>
        public float Height
        {
            get => _SceneNode.Scale.y;
            set
            {
                var w = Width;
                if (KeepAspectRatio)
                    w = value * Width2HeightRatio;
                _SceneNode.Scale = new Vector3(w, value, 1);
            }
        }

        /// <summary>
        /// float.MinValue marks the value as not yet computed. The ratio is read once from the
        /// diffuse texture bitmap and then cached, including the 0 used when Style is not a Style.
        /// </summary>
        [NonSerialized]
        private float _aratio = float.MinValue;
        /// <summary>
        /// Returns the aspect ratio of the associated bitmap.
        /// </summary>
        public float Width2HeightRatio
        {
            get
            {
                if (_aratio < 0)
                {
                    if (Style is Style style)
                    {
                        var bmp = style.DiffuseTexture.Image.Bitmap;
                        _aratio = (float)bmp.Width / (float)bmp.Height;
                    }
                    else
                        _aratio = 0;
                }
                return _aratio;
            }
        }

        /// <summary>
        /// Activates/deactivates the preservation of the aspect ratio.
        /// </summary>
        public bool KeepAspectRatio
        {
            get => NodeData.KeepAspect;
            set
            {
                // Switching on rescales the current size to the bitmap ratio while keeping its
                // area. KeepAspect is stored only afterwards, so when it was off, the two setters
                // do not recompute each other.
                if (value)
                {
                    var w = Width;
                    var h = Height;

                    RecomputeToRatio(ref w, ref h, Width2HeightRatio);

                    Width = w;
                    Height = h;
                }
                
                NodeData.KeepAspect = value;

                // The data object is written back so the node holds the changed flag.
                _SceneNode.SetData(NodeData, SceneNodeDataType.Image3D);
            }
        }

        /// <summary>
        /// Indicates if a Border should be drawn around the image.
        /// </summary>
        public bool UseBorder
        {
            get => NodeData.UseBorder;
            set
            {
                NodeData.UseBorder = value;

                _SceneNode.SetData(NodeData, SceneNodeDataType.Image3D);

                // Border and plain images use different geometry types, so the geometry list is
                // rebuilt.
                RecreateGeometry();
            }
        }

        /// <summary>
        /// Color of the border to be drawn around the image.
        /// </summary>
        public FlexColor BorderColor
        {
            get => _SceneNode.Style?.EdgeColor.HasValue ?? false ? new FlexColor(_SceneNode.Style.EdgeColor.Value) : FlexColor.DarkBlue;
            set => _SceneNode.Style = _SceneNode.Style.ChangeEdgeColor(value, true);
        }

        #region Serialization
        private ImageNodeData NodeData
        {
            get
            {
                // Node data is created and attached on the first read, so this getter never
                // returns null. Setters change the returned instance and then store it again.
                var data = _SceneNode.GetData<ImageNodeData>(SceneNodeDataType.Image3D);
                if (data == null)
                {
                    data = new ImageNodeData();
                    _SceneNode.SetData(data, SceneNodeDataType.Image3D);
                }
                return data;
            }
            set => _SceneNode.SetData(value, SceneNodeDataType.Image3D);
        }
        #endregion

        #endregion

        #region Keypoint facilities
        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            // The key points lie on a unit square centred on the origin. The node's Scale
            // stretches them to the real image size.
            float w2 = 0.5f;
            float h2 = 0.5f;

            _KeyPoints.Add(new MathLib.Point3(-w2, -h2, 0));
            _KeyPoints.Add(new MathLib.Point3(w2, -h2, 0));
            _KeyPoints.Add(new MathLib.Point3(w2, h2, 0));
            _KeyPoints.Add(new MathLib.Point3(-w2, h2, 0));
        }

        protected override IKeyPoint GetNewKeyPoint(MathLib.Point3 position, IRenderable parent, int index)
        {
            return new R3DKeyPoint(position, parent, index, RenderableParams);
        }
        #endregion

        /// <summary>
        /// Update width, height and up vector and position from points
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="diagonalPoint"></param>
        /// <param name="transform"></param>
        public void UpdateShapeFromDiagonal(Point3 origin, Point3 diagonalPoint, Matrix4 transform)
        {
            // An invalid point leaves the shape unchanged.
            if (!origin.IsValid() || !diagonalPoint.IsValid())
                return;

            float width, height;

            // The diagonal length and the bitmap ratio fix both sides. A squared diagonal of 25
            // with a ratio of 4/3 gives a height of 3 and a width of 4.
            ComputeDimensions(Math3D.DistanceSquared(origin, diagonalPoint), out width, out height, Width2HeightRatio);

            var v = new Vector3(origin, diagonalPoint);

            // The signs flip the scale so the image extends from origin toward diagonalPoint. If v
            // is perpendicular to an axis, Math.Sign returns 0 and that side becomes zero.
            width *= Math.Sign((transform * Vector3.UnitX).DotProduct(v));
            height *= Math.Sign((transform * Vector3.UnitY).DotProduct(v));

            _SceneNode.Scale = new Vector3(width, height, 1);
            // Since the geometry is centred, shifting by half the size puts one corner at the
            // local origin. A size of (4, -3) gives a translation of (2, -1.5).
            _SceneNode.Translation = 0.5f * new Vector3(width, height, 0);
        }

        /// <summary>
        /// Recompute combination of with and height to given ratio.
        /// </summary>
        public static void RecomputeToRatio(ref float width, ref float height, float w2hRatio)
        {
            /*
            e.g. preserve area while changing w/h ratio:
            w * h = width * height, with width = w2hRatio * h --> combining equations:
            
            w * h = w2hRatio * h * h = w2hRatio * h^2
            
            h = sqrt((width * height) / w2hRatio) 
            */
            var area = width * height;
            // The area is kept. A 4 x 1 size with a ratio of 1 becomes 2 x 2.
            height = MathUtils.Sqrt(area / w2hRatio);
            width = w2hRatio * height;
        }

        /// <summary>
        /// Computes width/height from pythagoreas c^2 = heigt^2 + width^2 + ratio (width = ratio*height) 
        /// </summary> 
        /// <param name="diagonalLenSQ"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="w2hRatio"></param>
        public static void ComputeDimensions(float diagonalLenSQ, out float width, out float height, float w2hRatio)
        {
            /*
            e.g. preserve angle between diagonal and width while changing w/h ratio:
            
            c^2 = height^2 + width^2 + ratio, width = ratio*height

            1st step: get height from pythagoreas:
            c^2 = height^2 + w2hRatio^2 * height^2
            height = sqrt(c^2/(1 + w2hRatio^2))

            2nd step: w = ratio * height
            */

            height = MathUtils.Sqrt(diagonalLenSQ / (1 + w2hRatio * w2hRatio));
            width = w2hRatio * height;
        }


        /// <summary>
        /// Rotates the diagonal into the XY plane and takes its angle from the X axis. It then adds
        /// atan(1 / w2hRatio), the angle between diagonal and width, which is pi/4 for a ratio of
        /// 1.
        /// </summary>
        public static float ComputeZrot(Point3 origin, Point3 diagonalPt, Vector3 normal, float w2hRatio)
        {
            var v = new Vector3(origin, diagonalPt);
            /* angle between ray and projected ray is operating plane. This provides the Z-rotation angle
             * (and is independent of current model rotation) */
            var m = Matrix4.FromRotation(normal, Vector3.UnitZ);
            return Math2D.GetAngleFromXAxis(Point3.Zero, (m * v).ToPoint3()) + MathUtils.ATan(1 / w2hRatio);
        }

        #region Renderable Interface

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r_imagebgnd3;

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geom == null)
            {
                if (UseBorder)
                    _geom = new PlaneEdgeGeometry();
                else
                    _geom = new PlaneGeometry();
            }

            yield return _geom;
        }

        private void RecreateGeometry()
        {
            // The old geometry is removed before _geom is cleared, so CreateGeometries builds a
            // new one for the current UseBorder.
            _SceneNode.Geometries.Clear();
            _geom = null;
            _SceneNode.Geometries.AddRange(CreateGeometries());
        }
        #endregion

        #region posterior serialization actions

        /// <summary>
        /// After deserialization, translate temporary scale information to scenenode inline data.
        /// </summary>
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // Stored sizes are clamped to at least 0.00001 so the node scale never becomes zero or
            // negative from saved data.
            var w = MathUtils.Max(_width, 0.00001f);
            var h = MathUtils.Max(_height, 0.00001f);
            _SceneNode.Scale = new Vector3(w, h, 0);
            _SceneNode.Translation = new Vector3(_width / 2, 0, 0);

            // The serialized flags are moved into the node data, which the properties read from
            // then on.
            var data = NodeData;
            data.UseBorder = _useBorder;
            data.KeepAspect = _keepAR;
            _SceneNode.SetData(data, SceneNodeDataType.Image3D);
        }
        #endregion
    }
}
