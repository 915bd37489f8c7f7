using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Base of the 3D renderables that the user moves, rotates and scales: the placement is the
    /// local matrix of the node (translation, orientation, scale).
    /// </summary>
    [SerializedClass("r_basetransform")]
    public class BaseTransformRenderable_New : BaseRenderable_New, ITransformRenderable
    {
        /// <summary>Placement as written with the renderable (files that do not hold the node).</summary>
        [Serialized("pmat")]
        private Matrix4 _positionMatrix = Matrix4.Identity;

        /// <summary>Placement read with the renderable (null unless the renderable was read).</summary>
        [NonSerialized]
        protected PositionTransform _pTransform;

        /// <summary>Construction frame of files written before the node held the matrix (null unless an old file set it; not written).</summary>
        [NonSerialized]
        protected ConstructionTransform _cTransform;

        /// <summary>The construction frame; 3D renderables build their geometry in the node frame.</summary>
        [NonSerialized]
        private ConstructionTransform _construction;

        /// <summary>Creates a renderable without a node (deserialization).</summary>
        public BaseTransformRenderable_New()
        {
        }

        /// <summary>Creates a renderable with a new node.</summary>
        public BaseTransformRenderable_New(IRenderableParams param)
            : base(param)
        {
        }

        /// <summary>Creates a renderable with a new node, registered under the given key.</summary>
        public BaseTransformRenderable_New(long refkey, IRenderableParams param)
            : base(refkey, param)
        {
        }

        /// <summary>Direction the renderable points to when it is not rotated.</summary>
        public Vector3 DefaultOrientation { get; protected set; } = Vector3.UnitZ;

        #region Transforms
        /// <summary>Net matrix of the parent node.</summary>
        private Matrix4 ParentNetMatrix
        {
            get { return _SceneNode?.Parent != null ? _SceneNode.Parent.NetMatrix : Matrix4.Identity; }
        }

        /// <summary>The placement in the parent: a view of the node matrix; changing it moves the node.</summary>
        public PositionTransform Position
        {
            get
            {
                PositionTransform p = null;
                bool bound = false;
                p = new PositionTransform(() => ParentNetMatrix, () =>
                {
                    if (bound)
                        SetNodeMatrix(p.Matrix);
                });
                if (_SceneNode != null)
                    p.Init(_SceneNode.Matrix);
                bound = true;
                return p;
            }
        }

        /// <summary>The construction frame (identity unless set).</summary>
        public ConstructionTransform Construction
        {
            get
            {
                if (_construction == null)
                    _construction = new ConstructionTransform(() => _SceneNode != null ? _SceneNode.NetMatrix : Matrix4.Identity, null);
                return _construction;
            }
        }

        /// <summary>Orientation of the node (Euler angles in radians).</summary>
        public virtual Vector3 Rotation
        {
            get { return _SceneNode != null ? _SceneNode.Orientation : Vector3.Zero; }
            set
            {
                if (_SceneNode == null)
                    return;
                _SceneNode.Orientation = value;
                MakeDirty();
            }
        }

        /// <summary>Orientation of the node (Euler angles in radians).</summary>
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
            if (_SceneNode == null)
                return;
            _SceneNode.TranslateBy(t);
            MakeDirty();
        }

        /// <summary>Rotates by the given angles around the given center.</summary>
        public virtual void RotateBy(Vector3 r, Point3 c)
        {
            if (_SceneNode == null)
                return;
            _SceneNode.RotateBy(r, c);
            MakeDirty();
        }

        /// <summary>Scales by the given factors around the given center.</summary>
        public virtual void ScaleBy(Vector3 s, Point3 c)
        {
            if (_SceneNode == null)
                return;
            _SceneNode.ScaleBy(s, c);
            MakeDirty();
        }
        #endregion

        #region Serialization
        /// <summary>Stores the placement of the node.</summary>
        public override void BeforeSerialize()
        {
            base.BeforeSerialize();
            _positionMatrix = _SceneNode != null ? _SceneNode.Matrix : Matrix4.Identity;
        }

        /// <summary>Restores the placement, into the node when there is one.</summary>
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            _pTransform = new PositionTransform(() => ParentNetMatrix, null);
            if (_positionMatrix.IsValid())
                _pTransform.Init(_positionMatrix);
            SetNodeMatrix(_pTransform.Matrix);
        }
        #endregion

        #region Key points
        /// <summary>Key points in world coordinates.</summary>
        public Point3List KeyPoints
        {
            get { return new Point3List(GetKeyPointsPositions(null)); }
        }
        #endregion
    }
}
