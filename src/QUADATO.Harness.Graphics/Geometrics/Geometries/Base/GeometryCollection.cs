using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Base
{

    /// <summary>
    /// Collect the geometries belonging ro one node
    /// </summary>
    [SerializedClass("geometries")]
    public class GeometryCollection : List<Geometry>
    {
        /// <summary>
        /// Because this constructor is private, outside code can only build a collection by copying
        /// an existing sequence. A null sequence throws ArgumentNullException from the
        /// List&lt;T&gt; constructor.
        /// </summary>
        private GeometryCollection()
        {

        }

        /// <summary>
        /// Create a new instance of the collection of geometries
        /// </summary>
        /// <param name="data">Mesh data</param>
        public GeometryCollection(IEnumerable<Geometry> data) : base(data)
        {
        }
    }
}
