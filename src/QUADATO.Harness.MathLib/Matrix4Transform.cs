using System;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A transformation given either by a matrix, or by its components translation, rotation
    /// (Euler angles in radians) and scale, applied as translation after rotation after scale.
    /// Components given are kept as they are (e.g. angles beyond 2π); for a matrix they are read from it.
    /// </summary>
    [Serializable]
    public class Matrix4Transform
    {
        private Matrix4 _matrix;
        private Vector3 _translation;
        private Vector3 _rotation;
        private Vector3 _scale;
        private bool _fromMatrix;

        /// <summary>Creates the identity transformation.</summary>
        public Matrix4Transform()
            : this(Vector3.Zero, Vector3.Zero, Vector3.Ones)
        {
        }

        /// <summary>Creates a transformation from a matrix.</summary>
        public Matrix4Transform(Matrix4 matrix)
        {
            Matrix = matrix;
        }

        /// <summary>Creates a transformation from translation, rotation (Euler angles in radians) and scale.</summary>
        public Matrix4Transform(Vector3 translation, Vector3 rotation, Vector3 scale)
        {
            _translation = translation;
            _rotation = rotation;
            _scale = scale;
            _matrix = Matrix4.FromTransform(translation, rotation, scale);
            _fromMatrix = false;
        }

        /// <summary>True when the transformation was given as a matrix rather than by components.</summary>
        public bool FromMatrix
        {
            get { return _fromMatrix; }
        }

        /// <summary>The matrix; setting it makes the components follow the matrix.</summary>
        public Matrix4 Matrix
        {
            get { return _matrix; }
            set
            {
                _matrix = value;
                _translation = value.Translation;
                _rotation = value.Rotation;
                _scale = value.Scale;
                _fromMatrix = true;
            }
        }

        /// <summary>The translation.</summary>
        public Vector3 Translation
        {
            get { return _translation; }
        }

        /// <summary>The rotation (Euler angles in radians).</summary>
        public Vector3 Rotation
        {
            get { return _rotation; }
        }

        /// <summary>The scale.</summary>
        public Vector3 Scale
        {
            get { return _scale; }
        }

        /// <summary>True when the matrix has no NaN or infinite element.</summary>
        public bool IsValid()
        {
            return _matrix.IsValid();
        }

        /// <summary>True when translation, rotation and scale are all valid.</summary>
        public bool AreComponentsValid()
        {
            return _translation.IsValid() && _rotation.IsValid() && _scale.IsValid();
        }

        /// <summary>Resets to the identity.</summary>
        public void Reset()
        {
            _translation = Vector3.Zero;
            _rotation = Vector3.Zero;
            _scale = Vector3.Ones;
            _matrix = Matrix4.Identity;
            _fromMatrix = false;
        }
    }
}
