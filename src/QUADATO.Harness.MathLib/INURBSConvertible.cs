using System.Collections.Generic;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// An entity that can be written as one or more NURBS curves.
    /// </summary>
    public interface INURBSConvertible
    {
        /// <summary>The NURBS curves of the entity.</summary>
        IEnumerable<NurbsCurveParameters> ToNURBSParams();
    }
}
