/*
 * A serializable list of ArcVals whose TransformBy passes one matrix to every element's own
 * TransformBy, in list order.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("e_avlist")]
    public class ArcValList : List<ArcVals>
    {
        public ArcValList()
        {
        }
        public ArcValList(IEnumerable<ArcVals> arcvals) : base(arcvals)
        {
        }
        public void TransformBy(Matrix4 m)
        {
            // Every element receives the same matrix m; an empty list does nothing.
            ForEach(av => av.TransformBy(m));
        }
    }
}
