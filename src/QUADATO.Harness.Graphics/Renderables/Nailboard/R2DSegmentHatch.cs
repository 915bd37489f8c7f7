using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Algorithms;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Hatch region drawn between a start and an end point. Its geometry fields are not serialized,
    /// so the region stays empty until SetComputedPts supplies the four corner computations.
    /// </summary>
    [Serializable, SerializedClass("r2_seghatch")]
    public class R2DSegmentHatch : BaseTransform2DVHSyncRenderable
    {
        [NonSerialized] private SegHatchConfig _segHCfg;
        [NonSerialized] private ComputesPts _cptsS1;
        [NonSerialized] private ComputesPts _cptsS2;
        [NonSerialized] private ComputesPts _cptsE1;
        [NonSerialized] private ComputesPts _cptsE2;
        [NonSerialized] private Point3 _startPoint;
        [NonSerialized] private Point3 _endPoint;

        public R2DSegmentHatch()
        {
            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DSegmentHatch(SegHatchConfig segmentHatchCfg) : this()
        {
            _segHCfg = segmentHatchCfg;
            _TransferSelectionAct = true;
            _TreeNodeVisible = false;
            Color = segmentHatchCfg.Color;
        }

        public SegHatchConfig SegmentHatchConfig
        {
            get => _segHCfg;
            set
            {
                _segHCfg = value;
                if (_segHCfg != null)
                {
                    // LinesDistance is forced positive and at least 0.00001, so the hatch spacing
                    // passed to GenerateLinePoints is never zero or negative.
                    _segHCfg.LinesDistance = MathUtils.Abs(_segHCfg.LinesDistance);
                    if (_segHCfg.LinesDistance.IsCloseToZero(0.00001f))
                        _segHCfg.LinesDistance = 0.00001f;
                    BeginEdit();
                    Color = _segHCfg.Color;
                    _TryUpdate(RenderableUpdateType.Geometry);
                    EndEdit();
                }
            }
        }

        public Point3List RegionPoints
        {
            get
            {
                // All four cross points at Point3.Zero means nothing has been computed yet. The
                // null result makes Create draw nothing.
                if (_cptsS1.CrossPt == Point3.Zero && _cptsS2.CrossPt == Point3.Zero &&
                    _cptsE1.CrossPt == Point3.Zero && _cptsE2.CrossPt == Point3.Zero)
                {
                    return null;
                }
                // The outline runs S2, start point, S1 on the start side, then E1, end point, E2
                // on the end side. On a rounded side, each cross point is bracketed by its bend
                // point and a point at BendR from BendC toward the cross point.
                Point3List pts = new Point3List();

                if (IsStartRounded())
                {
                    pts.Add(_cptsS2.BendPt);
                    pts.Add(Math2D.GetRelativePoint(_cptsS2.BendC, _cptsS2.CrossPt, _cptsS2.BendR));
                }

                pts.Add(_cptsS2.CrossPt);
                pts.Add(_startPoint);
                pts.Add(_cptsS1.CrossPt);

                if (IsStartRounded())
                {
                    pts.Add(Math2D.GetRelativePoint(_cptsS1.BendC, _cptsS1.CrossPt, _cptsS1.BendR));
                    pts.Add(_cptsS1.BendPt);
                }

                if (IsEndRounded())
                {
                    pts.Add(_cptsE1.BendPt);
                    pts.Add(Math2D.GetRelativePoint(_cptsE1.BendC, _cptsE1.CrossPt, _cptsE1.BendR));
                }

                pts.Add(_cptsE1.CrossPt);
                pts.Add(_endPoint);
                pts.Add(_cptsE2.CrossPt);

                if (IsEndRounded())
                {
                    pts.Add(Math2D.GetRelativePoint(_cptsE2.BendC, _cptsE2.CrossPt, _cptsE2.BendR));
                    pts.Add(_cptsE2.BendPt);
                }

                return pts;
            }
        }

        public IEnumerable<Point3> RegionalPolyline
        {
            get
            {
                // Number of segments used for each bend arc.
                int curveResolution = 48;

                Point3List list1 = new Point3List();
                // When both start bends share a centre, the arcs join directly. The start point is
                // left out, and the shared joint vertex is kept only once: the last S2 point is
                // removed and the first reversed S1 point is skipped.
                bool b1 = IsStartRounded() && Math3D.PointEqual(_cptsS1.BendC, _cptsS2.BendC);
                list1.AddRange(_cptsS2.ToPolyline(curveResolution));
                if (b1)
                {
                    list1.RemoveAt(list1.Count - 1);
                }
                else
                {
                    list1.Add(_startPoint);
                }

                list1.AddRange(_cptsS1.ToPolyline(curveResolution).Reverse().Skip(b1 ? 1 : 0));

                Point3List list2 = new Point3List();
                bool b2 = IsEndRounded() && Math3D.PointEqual(_cptsE2.BendC, _cptsE1.BendC);
                list2.AddRange(_cptsE1.ToPolyline(curveResolution));
                if (b2)
                {
                    list2.RemoveAt(list2.Count - 1);
                }
                else
                {
                    list2.Add(_endPoint);
                }

                list2.AddRange(_cptsE2.ToPolyline(curveResolution).Reverse().Skip(b2 ? 1 : 0));
                return list1.Concat(list2);
            }
        }

        public Vector3 Axis => new Vector3(_startPoint, _endPoint);

        #region Make

        /// <summary>
        /// The only place the region geometry is set. Any change here triggers a geometry rebuild.
        /// </summary>
        internal void SetComputedPts(ComputesPts s1, ComputesPts s2, ComputesPts e1, ComputesPts e2,
            Point3 startPoint, Point3 endPoint)
        {
            _cptsS1 = s1;
            _cptsS2 = s2;
            _cptsE1 = e1;
            _cptsE2 = e2;
            _startPoint = startPoint;
            _endPoint = endPoint;
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// A side counts as rounded only when the bend point and bend centre of both its corners
        /// are valid.
        /// </summary>
        private bool IsStartRounded() => _cptsS1.BendPt.IsValid() && _cptsS1.BendC.IsValid() && _cptsS2.BendPt.IsValid() && _cptsS2.BendC.IsValid();

        private bool IsEndRounded() => _cptsE1.BendPt.IsValid() && _cptsE1.BendC.IsValid() && _cptsE2.BendPt.IsValid() && _cptsE2.BendC.IsValid();

        protected override void Create()
        {
            if (RegionPoints == null)
                return;
            if (!_segHCfg.Enabled)
                return;

            base.Create();

            Point3List lineList;
            Point3List pts = RegionPoints;
            // Bend centres and radii are listed in the same S2, S1, E1, E2 order as the corners in
            // RegionPoints.
            Point3List BendC = new Point3List(new[] { _cptsS2.BendC, _cptsS1.BendC, _cptsE1.BendC, _cptsE2.BendC });
            List<float> BendR = new List<float>(new[] { _cptsS2.BendR, _cptsS1.BendR, _cptsE1.BendR, _cptsE2.BendR });

            // This rotation about Z brings the end-to-start direction onto the X axis, so Hatching
            // works on an axis-aligned region. The inverse is applied to the lines before they are
            // drawn.
            Matrix4 rot = Matrix4.FromRotation(Vector3.UnitZ * Matrix4.FromRotation(new Vector3(_endPoint, _startPoint), Vector3.UnitX).Rotation.z);
            pts = rot * pts;
            BendC = rot * BendC;
            bool realSCreated = !IsStartRounded();
            bool realECreated = !IsEndRounded();
            bool samebs = !realSCreated && Math3D.PointEqual(_cptsS1.BendC, _cptsS2.BendC);
            bool samebe = !realECreated && Math3D.PointEqual(_cptsE2.BendC, _cptsE1.BendC);

            lineList = Hatching.GenerateLinePoints(pts, BendC, BendR, _segHCfg.Angle, _segHCfg.LinesDistance, realSCreated, realECreated, samebs, samebe, 0);

            if (_segHCfg.Cross)
            {
                // Cross hatching adds a second set of lines turned by 90 degrees.
                lineList.AddRange(Hatching.GenerateLinePoints(pts, BendC, BendR, _segHCfg.Angle + MathUtils.HalfPI, _segHCfg.LinesDistance, realSCreated, realECreated, samebs, samebe, 0));
            }

            GraphicsLibrary.Instance.SetLinePattern(_segHCfg.LinePattern, LCap.Flat, LCap.Flat);
            GraphicsLibrary.Instance.SetLineWidth((float)_segHCfg.LineWidth_VH.NumVal, true);

            lineList = rot.Inverse() * lineList;
            // The list holds start/end pairs. A trailing unpaired point is ignored.
            for (int i = 0; i < lineList.Count - 1; i += 2)
            {
                GraphicsLibrary.Instance.InsertLine(lineList[i], lineList[i + 1]);
            }
        }

        #endregion Make

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
