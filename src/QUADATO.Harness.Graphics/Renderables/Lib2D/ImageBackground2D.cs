using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// ImageBackground2D Renderable based on a Textured Renderable.
    /// </summary>
    [SerializedClass("r_imagebgnd2"), Serializable]
    public class ImageBackground2D : TexturedRenderable
    {
        #region fields
        /// <summary>
        /// Point of left and top vertex
        /// </summary>
        [NonSerialized]
        protected MathLib.Point3 _leftTop;

        /// <summary>
        /// Point of right, top vertex
        /// </summary>
        [NonSerialized]
        protected MathLib.Point3 _rightTop;

        /// <summary>
        /// Point of right and bottom vertex
        /// </summary>
        [NonSerialized]
        protected MathLib.Point3 _rightBottom;

        /// <summary>
        /// Point of left and bottom vertex
        /// </summary>
        [NonSerialized]
        protected MathLib.Point3 _leftBottom;

        /// <summary>
        /// Maintain AspectRatio of this Background model
        /// </summary>
        [NonSerialized]
        protected bool _keepAR;

        #endregion

        #region constructors
        /// <summary>
        /// Initializes an empty Image Background.
        /// </summary>
        public ImageBackground2D()
        {
            _TransferSelectionAct = true;
            _TreeNodeVisible = false;
            // All four corners start at the origin, so a shell created before any corner is set
            // collapses to a single point.
            _leftTop = _rightTop = _rightBottom = _leftBottom = MathLib.Point3.Zero;
        }

        /// <summary>
        /// Initializes an empty Image Background.
        /// </summary>
        /// <param name="register">register after creation</param>
        public ImageBackground2D(bool register)
        {
            _TransferSelectionAct = true;
            _TreeNodeVisible = false;
            _leftTop = _rightTop = _rightBottom = _leftBottom = MathLib.Point3.Zero;
            if (register) Register();
        }
        #endregion

        #region public properties
        /// <summary>
        /// Sets point of left, top vertex
        /// </summary>
        /// <value>The left top.</value>
        public MathLib.Point3 LeftTop
        {
            set
            {
                // The value is taken in world space and stored in local space by applying the
                // inverse of the current transform.
                _leftTop = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Sets point of right, top vertex
        /// </summary>
        /// <value>The right top.</value>
        public MathLib.Point3 RightTop
        {
            set
            {
                _rightTop = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Sets point of right, bottom vertex
        /// </summary>
        /// <value>The right bottom.</value>
        public MathLib.Point3 RightBottom
        {
            set
            {
                _rightBottom = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Sets point of left, bottom vertex
        /// </summary>
        /// <value>The left bottom.</value>
        public MathLib.Point3 LeftBottom
        {
            set
            {
                _leftBottom = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }


        #endregion

        #region Renderable Interface
        /// <summary>
        /// On Create, insert a textured shell spanned by the four apex points.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            // Vertex count 4, then indices into the point array passed to InsertShell, in the
            // order left top, right top, right bottom, left bottom.
            int[] polyshell =
                {
                4,
                0,1,2,3
            };

            // Matched to the points by index. Left top gets (0,1) and right bottom gets (1,0), so
            // texture v = 1 lies on the top edge.
            QUADATO.Harness.MathLib.DataHolders.TCoord[] textureCoords =
{
                new MathLib.DataHolders.TCoord(0.0f, 1.0f),
                new MathLib.DataHolders.TCoord(1.0f, 1.0f),
                new MathLib.DataHolders.TCoord(1.0f, 0.0f),
                new MathLib.DataHolders.TCoord(0.0f, 0.0f)
            };


            // The order of this array must agree with both polyshell and textureCoords.
            GraphicsLibrary.Instance.InsertShell(new MathLib.Point3[] { _leftTop, _rightTop, _rightBottom, _leftBottom }, polyshell, null, textureCoords);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Sets the apex points.
        /// </summary>
        /// <param name="lt">The lt.</param>
        /// <param name="rt">The rt.</param>
        /// <param name="rb">The rb.</param>
        /// <param name="lb">The lb.</param>
        public void SetApexPoints(MathLib.Point3 lt, MathLib.Point3 rt, MathLib.Point3 rb, MathLib.Point3 lb)
        {
            // All four corners are converted with the same current transform, and the geometry is
            // updated once instead of once per corner.
            _leftTop = _pTransform.Matrix.Inverse() * lt;
            _rightTop = _pTransform.Matrix.Inverse() * rt;
            _rightBottom = _pTransform.Matrix.Inverse() * rb;
            _leftBottom = _pTransform.Matrix.Inverse() * lb;
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// Gets the actual aspect ratio of the image (width / height).
        /// </summary>
        /// <returns></returns>
        public float GetAspectRatio()
        {
            // Float division, e.g. 1920 / 1080 gives about 1.78. Without an image library the
            // result is 0.
            float ar = GraphicsLibrary.Instance.ImageLibrary != null ? (float)GraphicsLibrary.Instance.ImageLibrary.GetImageWidth(_imageName) / (float)GraphicsLibrary.Instance.ImageLibrary.GetImageHeight(_imageName) : 0;
            // A zero height with a nonzero width gives infinity, which is reported as 1.
            return float.IsInfinity(ar) ? 1 : ar;
        }
        #endregion
    }
}
