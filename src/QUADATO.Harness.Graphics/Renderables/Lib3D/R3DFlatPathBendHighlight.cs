/*
 * Renderable that draws a flat path in a highlight colour. A single FlatPathGeometry is kept in
 * _geometry. CreateGeometries makes it for a new object, and SetUpGeometries recovers it from the
 * node after loading. Color converts incoming colours through
 * R3DPolycylinderHighlight.GetHighlightColor, while TrueColor stores them unchanged. PathPoints
 * reads the path as one point list per branch and rebuilds it from such lists.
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
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    [SerializedClass("r3_fpathHL")]
    public class R3DFlatPathBendHighlight : R3DFlatPathBase<FlatPathGeometry>
    {
        ///<summary>
        /// Use this constructor only for deserializing
        ///</summary>
        public R3DFlatPathBendHighlight()
        {
        }
        public R3DFlatPathBendHighlight(FlexColor color, IRenderableParams param) : base(param)
        {
            // Goes through the overridden Color setter, so the highlight conversion is applied.
            Color = color;
        }
        protected override RENDERABLE_TYPE RenderableType { get { return RENDERABLE_TYPE.r3_fpathHL; } }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // An existing geometry is reused, so repeated calls yield the same object.
            if (_geometry == null)
            {
                _geometry = new FlatPathGeometry();
            }
            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            // The node already holds the geometry after loading, and the first FlatPathGeometry is
            // taken. _geometry stays null if there is none.
            if (_geometry == null)
                _geometry = Node.Geometries.OfType<FlatPathGeometry>().FirstOrDefault();
        }

        protected override string GetGeneratedName(string defaultName = null)
        {
            // The name is fixed and ignores defaultName.
            return "Rnd: Flatpath Highlight";
        }

        public override FlexColor Color
        {
            get { return TrueColor; }
            // Reading returns the stored colour, which is the converted one, not the value that
            // was passed in.
            set { TrueColor = R3DPolycylinderHighlight.GetHighlightColor(value); }
        }

        public FlexColor TrueColor
        {
            get { return base.Color; }
            // Writes the base colour with no conversion.
            set { base.Color = value; }
        }

        public IEnumerable<List<FlatPoint>> PathPoints
        {
            // One list per branch, in GetBranches order. Select is lazy, so the lists are built
            // only when enumerated.
            get { return _geometry.GetBranches().Select(b => _geometry.GetBranchPoints(b).ToList()); }
            set
            {
                // Cleared before the null check, so assigning null empties the path.
                _geometry.ClearAllPoints();
                if (value == null)
                {
                    return;
                }
                foreach (var pointlist in value)
                {
                    // Each list becomes a new branch under a freshly generated GUID, so branch IDs
                    // are not kept from one read-and-write cycle to the next.
                    var branch = GuidUtils.GenerateGUID();
                    // The first point is used only as the anchor of the first AddPointAfter. Each
                    // later point is added after its predecessor. An empty list makes no calls.
                    var lastp = pointlist.FirstOrDefault();
                    foreach (var point in pointlist.Skip(1))
                    {
                        _geometry.AddPointAfter(lastp, point, branch);
                        lastp = point;
                    }
                } 
            }
        }
    }
}
