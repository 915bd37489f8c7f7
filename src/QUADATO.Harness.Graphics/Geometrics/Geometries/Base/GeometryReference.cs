using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using System;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Base
{
    /// <summary>
    /// A base class for the geometry reference classes
    /// </summary>
    public abstract class GeometryReference<T> : Geometry, IGeometryReference where T: SharedGeometryBase
    {

        /// <summary>
        /// The shared geometry ID
        /// </summary>
        [Serialized("geometry", isRequired: true)]
        public Guid SharedGeometryId { get; set; }

        /// <summary>
        /// The shared geometry instance, available at runtime
        /// </summary>
        private SharedGeometryBase _SharedGeometry = null;

        /// <summary>
        /// Gets the shared geometry instance linked
        /// </summary>
        /// <returns>The shared geometry instance linked</returns>
        public SharedGeometryBase GetSharedGeometry(SceneNode parent)
        {
            // Resolved once and then cached. A null parent returns the cached value, which may
            // still be null, and a lookup that returns null is tried again on the next call.
            if (_SharedGeometry == null && parent != null)
            {
                // The cast to T throws InvalidCastException if the cache holds a different type
                // under this ID.
                _SharedGeometry = (SharedGeometryBase)(T)parent.LoadingContext.GeometryCache.Find(SharedGeometryId, parent.GetSerializerFromLoader);
            }

            return _SharedGeometry;
        }

        /// <summary>
        /// Set the shared geometry
        /// </summary>
        /// <param name="value">The shared geometry</param>
        public SharedGeometryBase SharedGeometry 
        { 
            set
            {
                _SharedGeometry = value;
                // Keeps the serialized ID in step with the instance; assigning null sets the ID to
                // Guid.Empty.
                SharedGeometryId = value != null ? value.ID : Guid.Empty;
            }
            get => _SharedGeometry;
        }

        /// <summary>
        /// Protected constructor for serialization purposes
        /// </summary>
        protected GeometryReference() : base() { }

        /// <summary>
        /// Constructor with init
        /// </summary>
        /// <param name="reference">The shared geometry instance</param>
        public GeometryReference(T reference) : base(true) 
        {
            // reference must not be null, because its ID is read immediately.
            _SharedGeometry = (SharedGeometryBase)reference;
            SharedGeometryId = reference.ID;
        }
        public override string DebuggerDisplay => $"{ID}->[{SharedGeometryId}] {GetType().Name}";

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Only drops the cached link; the shared geometry itself is not disposed here.
            _SharedGeometry = null;
        }

        /// <summary>
        /// Gets the string representation of the object
        /// </summary>
        /// <returns>The string representation of the object</returns>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
