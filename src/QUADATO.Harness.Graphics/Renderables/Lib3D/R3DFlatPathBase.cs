/*
 * Flat path shells that report and change per-branch width and height. The abstract base declares
 * the two calls. The generic subclass answers them from a geometry held in _geometry, which
 * subclasses must assign first.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.MathLib.Styling;
using System.Drawing;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public abstract class R3DFlatPathBase : R3DBaseShell
    {
        public abstract void GetBranchSize(string branch, out float width, out float height);
        public abstract void SetBranchSize(BranchInfo branch, float width, float height = -1);
        protected R3DFlatPathBase()
        {
        }
        protected R3DFlatPathBase(IRenderableParams param) : base(param)
        {
        }
    }

    public abstract class R3DFlatPathBase<T> : R3DFlatPathBase 
        where T : FlatPathBase
    {
        protected T _geometry;
        protected R3DFlatPathBase()
        {
            
        }

        protected R3DFlatPathBase(IRenderableParams param) : base(param)
        {
            
        }
        public override void GetBranchSize(string branch, out float width, out float height)
        {
            // Only FlatControlPoint entries of the branch count; other point types are filtered
            // out.
            var points = _geometry.GetBranchPoints(branch).OfType<FlatControlPoint>().ToList();
            var count = points.Count;
            // When the branch has no control points, both outputs stay -1.
            height = -1;
            width = -1;
            if (count > 0)
            {
                FlatControlPoint fp;
                // With more than two points, the second-to-last is used: 5 points gives index 3.
                // With exactly two, the last one (index 1) is used, and with one, the only point.
                if (count > 2)
                    fp = points[points.Count - 2];
                else if (count == 2)
                    fp = points[points.Count - 1];
                else
                    fp = points[0];
                height = fp.Height;
                // A split point holds a separate width for each branch, looked up by the branch
                // name. Height always comes from the point itself.
                if(!fp.IsSplitPoint)
                    width = fp.Width;
                else
                    width = fp.SplitInfo[branch].Width;
            }
        }
        public override void SetBranchSize(BranchInfo branch, float width, float height = -1)
        {
            // A height of -1, the default, is passed on unchanged to the geometry.
            _geometry.SetBranchSize(branch, width, height);
        }
    }
}
