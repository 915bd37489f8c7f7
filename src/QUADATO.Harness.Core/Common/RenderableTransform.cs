using System;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// A matrix of a renderable (translation after rotation after scale) that reports its changes
    /// to the owner and knows the net matrix of the owner's parent.
    /// </summary>
    public abstract class RenderableTransform
    {
        private Matrix4 _matrix = Matrix4.Identity;
        private readonly Func<Matrix4> _parentNet;
        private readonly Action _changed;

        /// <summary>Creates a transform; both callbacks may be null.</summary>
        protected RenderableTransform(Func<Matrix4> parentNet, Action changed)
        {
            _parentNet = parentNet;
            _changed = changed;
        }

        /// <summary>The local matrix.</summary>
        public Matrix4 Matrix
        {
            get { return _matrix; }
            set
            {
                _matrix = value;
                OnChanged();
            }
        }

        /// <summary>The matrix of the parent chain multiplied by the local matrix.</summary>
        public Matrix4 NetMatrix
        {
            get { return _parentNet == null ? _matrix : _parentNet() * _matrix; }
        }

        /// <summary>The translation part.</summary>
        public Vector3 Translation
        {
            get { return _matrix.Translation; }
            set
            {
                Matrix4 m = _matrix;
                m.Translation = value;
                Matrix = m;
            }
        }

        /// <summary>The rotation part (Euler angles in radians).</summary>
        public Vector3 Rotation
        {
            get { return _matrix.Rotation; }
            set { Matrix = Matrix4.FromTransform(Translation, value, Scale); }
        }

        /// <summary>The scale part.</summary>
        public Vector3 Scale
        {
            get { return _matrix.Scale; }
            set { Matrix = Matrix4.FromTransform(Translation, Rotation, value); }
        }

        /// <summary>Resets the matrix to identity.</summary>
        public void Init()
        {
            Init(Matrix4.Identity);
        }

        /// <summary>Sets the matrix.</summary>
        public virtual void Init(Matrix4 m)
        {
            Matrix = m;
        }

        /// <summary>Resets the matrix to identity.</summary>
        public void Reset()
        {
            Init();
        }

        /// <summary>Moves by the given vector (in the parent's space).</summary>
        public void TranslateBy(Vector3 t)
        {
            Matrix = Matrix4.FromTranslation(t) * _matrix;
        }

        /// <summary>Applies the given matrix after the current one.</summary>
        public void TransformBy(Matrix4 m)
        {
            Matrix = m * _matrix;
        }

        /// <summary>Tells the owner that the matrix changed.</summary>
        protected virtual void OnChanged()
        {
            _changed?.Invoke();
        }
    }
}
