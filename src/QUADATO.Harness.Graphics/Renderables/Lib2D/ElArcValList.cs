/*
 * A serializable list of ElArcVals that can pass one transformation matrix to every element,
 * visiting the elements in list order.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("e_eavlist")]
    public class ElArcValList : List<ElArcVals>
    {
        public ElArcValList()
        {
        }
        public ElArcValList(IEnumerable<ElArcVals> arcvals) : base(arcvals)
        {
        }
        public void TransformBy(Matrix4 m)
        {
            // Each element is converted to ArcVals before TransformBy is called on it with the
            // shared matrix m.
            ForEach(eav => ((ArcVals) eav).TransformBy(m));
        }
    }
}
