using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.NonInclude
{
    /// <summary>
    /// Base of the 2D renderables that have a matrix of their own: a <see cref="PositionTransform"/>
    /// (where the user put the renderable) after a <see cref="ConstructionTransform"/> (the frame the
    /// geometry is built in).
    /// </summary>
    [SerializedClass("btr_ni")]
    public class BaseTransformRenderable_NI : BaseRenderable_NI, ITransformRenderable
    {
        /// <summary>Direction a renderable of this line points to when it is not rotated.</summary>
        public static Vector3 DefaultOrientation = Vector3.UnitX;

        /// <summary>Position matrix as stored.</summary>
        [Serialized("pmat")]
        private Matrix4 _positionMatrix = Matrix4.Identity;

        /// <summary>Construction matrix as stored.</summary>
        [Serialized("cmat")]
        private Matrix4 _constructionMatrix = Matrix4.Identity;

        /// <summary>The placement in the parent.</summary>
        [NonSerialized]
        protected PositionTransform _pTransform;

        /// <summary>The frame the geometry is built in.</summary>
        [NonSerialized]
        protected ConstructionTransform _cTransform;

        /// <summary>Creates an unregistered renderable.</summary>
        public BaseTransformRenderable_NI()
        {
            InitTransforms();
        }

        /// <summary>Creates a renderable registered under the given key.</summary>
        public BaseTransformRenderable_NI(long refkey)
            : base(refkey)
        {
            InitTransforms();
        }

        private void InitTransforms()
        {
            _pTransform = new PositionTransform(() => ParentNetMatrix, OnMatrixChanged);
            _cTransform = new ConstructionTransform(() => ParentNetMatrix * _pTransform.Matrix, OnMatrixChanged);
            _pTransform.BeforeReset = _cTransform.TakePlacement;
        }

        private void OnMatrixChanged()
        {
            MakeDirty();
            _TryUpdate(RenderableUpdateType.Matrix);
        }

        /// <summary>Net matrix of the parent chain.</summary>
        protected Matrix4 ParentNetMatrix
        {
            get { return _parent != null ? _parent.Transform.Matrix : Matrix4.Identity; }
        }

        #region Transforms
        /// <summary>The placement in the parent.</summary>
        public PositionTransform Position
        {
            get { return _pTransform; }
        }

        /// <summary>The frame the geometry is built in.</summary>
        public ConstructionTransform Construction
        {
            get { return _cTransform; }
        }

        /// <summary>Own matrix: position after construction; setting it sets the position.</summary>
        public Matrix4 TransformLocal
        {
            get { return _pTransform.Matrix * _cTransform.Matrix; }
            set { _pTransform.Matrix = value * _cTransform.Matrix.Inverse(); }
        }

        /// <summary>Net transform (parents, position, construction); setting it moves the position.</summary>
        public override Matrix4Transform Transform
        {
            get { return new Matrix4Transform(ParentNetMatrix * TransformLocal); }
            set { _pTransform.Matrix = ParentNetMatrix.Inverse() * value.Matrix * _cTransform.Matrix.Inverse(); }
        }

        /// <summary>Translation of the position.</summary>
        public override Vector3 Translation
        {
            get { return _pTransform.Translation; }
            set { _pTransform.Translation = value; }
        }

        /// <summary>Origin of the renderable in the parent's coordinates: the origin of the construction frame, placed.</summary>
        public virtual Point3 Origin
        {
            get { return TransformLocal * Point3.Zero; }
        }

        /// <summary>Origin of the renderable in world coordinates.</summary>
        public virtual Point3 NetOrigin
        {
            get { return Transform.Matrix * Point3.Zero; }
        }

        /// <summary>Rotation of the position (Euler angles in radians).</summary>
        public virtual Vector3 Rotation
        {
            get { return _pTransform.Rotation; }
            set { _pTransform.Rotation = value; }
        }

        /// <summary>Scale of the position.</summary>
        public virtual Vector3 Scale
        {
            get { return _pTransform.Scale; }
            set { _pTransform.Scale = value; }
        }

        /// <summary>Rotation of the position (Euler angles in radians).</summary>
        public Vector3 _rotation
        {
            get { return Rotation; }
            set { Rotation = value; }
        }

        /// <summary>Rotates around the given center.</summary>
        public virtual RotationAroundCenter RotationAroundCenter
        {
            set { RotateBy(value.Rotation, value.Center); }
        }

        /// <summary>Scales around the given center.</summary>
        public virtual ScaleAroundCenter ScaleAroundCenter
        {
            set { ScaleBy(value.Scale, value.Center); }
        }

        /// <summary>Moves by the given vector.</summary>
        public virtual void TranslateBy(Vector3 t)
        {
            _pTransform.TranslateBy(t);
        }

        /// <summary>Rotates by the given angles around the given center (parent coordinates).</summary>
        public virtual void RotateBy(Vector3 r, Point3 c)
        {
            _pTransform.TransformBy(Matrix4.FromTranslation(c) * Matrix4.FromRotation(r) * Matrix4.FromTranslation(-1f * c.ToVector3()));
        }

        /// <summary>Scales by the given factors around the given center (parent coordinates).</summary>
        public virtual void ScaleBy(Vector3 s, Point3 c)
        {
            _pTransform.TransformBy(Matrix4.FromTranslation(c) * Matrix4.FromScale(s) * Matrix4.FromTranslation(-1f * c.ToVector3()));
        }

        /// <summary>Applies the matrix after the position.</summary>
        public override void TransformBy(Matrix4 m)
        {
            _pTransform.TransformBy(m);
        }

        /// <summary>Sets the own matrix of the open segment.</summary>
        protected override void ApplyMatrix(GraphicsLibrary lib)
        {
            // geometry built in place (Construction.Init) is turned about its construction origin; a frame set otherwise moves it
            lib.SetMatrix(this, TransformLocal * Matrix4.FromTranslation(-_cTransform.GeometryOrigin));
        }

        /// <summary>Redraws the matrix too when the geometry is redrawn.</summary>
        public override void Update(bool recurse, bool recurseChildren, bool doDirty)
        {
            if ((_needUpdate & RenderableUpdateType.Geometry) != 0)
                _needUpdate |= RenderableUpdateType.Matrix;
            base.Update(recurse, recurseChildren, doDirty);
        }
        #endregion

        #region Key points
        /// <summary>Key points in world coordinates.</summary>
        public Point3List KeyPoints
        {
            get { return new Point3List(GetKeyPointsPositions(null)); }
        }
        #endregion

        #region Serialization
        /// <summary>Stores the matrices.</summary>
        public override void BeforeSerialize()
        {
            base.BeforeSerialize();
            _positionMatrix = _pTransform.Matrix;
            _constructionMatrix = _cTransform.Matrix;
        }

        /// <summary>Restores the matrices.</summary>
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            InitTransforms();
            if (_positionMatrix.IsValid())
                _pTransform.Init(_positionMatrix);
            if (_constructionMatrix.IsValid())
                _cTransform.Matrix = _constructionMatrix;
        }
        #endregion
    }
}
