using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Shared logic of the 2D groups. A group has no matrix of its own: moving, rotating and scaling it
    /// transforms its members, and the group keeps the accumulated matrix, rotation and scale.
    /// </summary>
    public class GroupSupport
    {
        private readonly IRenderable _group;
        private readonly GroupSupport_New _keyPoints = new GroupSupport_New();
        private Vector3 _rotation = Vector3.Zero;
        private Vector3 _scale = Vector3.Ones;
        private Matrix4 _transform = Matrix4.Identity;

        /// <summary>Creates the support of the given group.</summary>
        /// <param name="group">The group.</param>
        /// <param name="children">The member list of the group (the group's current children are used).</param>
        public GroupSupport(IRenderable group, RenderableList children)
        {
            _group = group;
        }

        private IEnumerable<IRenderable> Members
        {
            get { return _group.Children; }
        }

        /// <summary>Restores the accumulated state (after loading).</summary>
        public void SetUp(Vector3 r, Vector3 s, Matrix4 m)
        {
            _rotation = r;
            _scale = s.IsZero() ? Vector3.Ones : s;
            _transform = m.IsValid() && m.Determinant() != 0f ? m : Matrix4.Identity;
        }

        /// <summary>The control showing the group.</summary>
        public IGraphicsControl Owner
        {
            get { return _keyPoints.Owner; }
            set { _keyPoints.Owner = value; }
        }

        /// <summary>Accumulated matrix of all transformations of the group.</summary>
        public Matrix4 Transform
        {
            get { return _transform; }
        }

        /// <summary>Translation of the accumulated matrix; setting it moves the members.</summary>
        public Vector3 Translation
        {
            get { return _transform.Translation; }
            set { TranslateBy(value - _transform.Translation); }
        }

        /// <summary>Accumulated rotation; setting it rotates the members around <see cref="Origin"/>.</summary>
        public Vector3 Rotation
        {
            get { return _rotation; }
            set { RotateBy(value - _rotation, Origin); }
        }

        /// <summary>Accumulated scale; setting it scales the members around <see cref="Origin"/>.</summary>
        public Vector3 Scale
        {
            get { return _scale; }
            set
            {
                var factor = new Vector3(
                    _scale.x == 0f ? 1f : value.x / _scale.x,
                    _scale.y == 0f ? 1f : value.y / _scale.y,
                    _scale.z == 0f ? 1f : value.z / _scale.z);
                ScaleBy(factor, Origin);
            }
        }

        /// <summary>Colour of the first member; black for an empty group.</summary>
        public FlexColor Color
        {
            get
            {
                IRenderable first = Members.FirstOrDefault();
                return first != null ? first.Color : FlexColor.Black;
            }
        }

        /// <summary>Center of the members' bounding box (the pivot of the group).</summary>
        public Point3 Origin
        {
            get
            {
                Box b = BoundingBox;
                return b.IsValid() ? b.Center : _transform * Point3.Zero;
            }
        }

        /// <summary>Bounding box of all members.</summary>
        public Box BoundingBox
        {
            get { return Box.SumBoxes(Members.Select(c => c.BoundingBox)); }
        }

        /// <summary>Bounding sphere around <see cref="BoundingBox"/>.</summary>
        public Sphere BoundingSphere
        {
            get
            {
                Box b = BoundingBox;
                if (!b.IsValid())
                    return Sphere.Invalid;
                return new Sphere(b.Center, (b.max - b.min).Length * 0.5f);
            }
        }

        /// <summary>Actions disabled on any member.</summary>
        public RenderableActionType GetDisabledActions()
        {
            return _keyPoints.GetDisabledActions(Members);
        }

        /// <summary>Applies the matrix to all members.</summary>
        public void TransformBy(Matrix4 m)
        {
            foreach (IRenderable c in Members.ToList())
                c.TransformBy(m);
            _transform = m * _transform;
            _rotation = _transform.Rotation;
            _scale = _transform.Scale;
        }

        /// <summary>Moves all members.</summary>
        public void TranslateBy(Vector3 t)
        {
            foreach (ITransformRenderable m in Members.OfType<ITransformRenderable>().ToList())
                m.TranslateBy(t);
            _transform = Matrix4.FromTranslation(t) * _transform;
        }

        /// <summary>Rotates all members around the center.</summary>
        public void RotateBy(Vector3 r, Point3 c)
        {
            foreach (ITransformRenderable m in Members.OfType<ITransformRenderable>().ToList())
                m.RotateBy(r, c);
            _transform = Matrix4.FromTranslation(c) * Matrix4.FromRotation(r) * Matrix4.FromTranslation(-1f * c.ToVector3()) * _transform;
            _rotation += r;
        }

        /// <summary>Scales all members around the center.</summary>
        public void ScaleBy(Vector3 s, Point3 c)
        {
            foreach (ITransformRenderable m in Members.OfType<ITransformRenderable>().ToList())
                m.ScaleBy(s, c);
            _transform = Matrix4.FromTranslation(c) * Matrix4.FromScale(s) * Matrix4.FromTranslation(-1f * c.ToVector3()) * _transform;
            _scale = new Vector3(_scale.x * s.x, _scale.y * s.y, _scale.z * s.z);
        }

        /// <summary>Transform of the key points (see <see cref="GroupSupport_New.KeyPointsTransform"/>).</summary>
        public Matrix4 KeyPointsTransform
        {
            get { return _keyPoints.KeyPointsTransform; }
        }

        /// <summary>Key points of the member under the mouse, or of all members.</summary>
        public List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            return _keyPoints.PrepareKeyPoints(e, _group);
        }

        /// <summary>The member under the mouse.</summary>
        public ITransformRenderable GetNearestRenderable()
        {
            return _keyPoints.GetNearestRenderable(_group);
        }
    }
}
