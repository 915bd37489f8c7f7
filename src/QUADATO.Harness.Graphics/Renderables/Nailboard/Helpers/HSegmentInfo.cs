/*
 * Holds one segment's geometry: its two end points, a bend radius at each end, a list of related
 * points at each end, and an obesity value. The attributed fields are persisted, while the
 * bend-radius validity flag is not. Recompute builds a transformed copy. It moves the end points
 * and every related point's position through the matrix, and copies the radii, obesity, angles and
 * flag unchanged.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers
{
	[Serializable, QUADATO.Harness.Common.Persistence.SerializedClass("hsegmentinfo")]
	public class HSegmentInfo : ISegmentInfo
	{
		[QUADATO.Harness.Common.Persistence.Serialized("spt")] private Point3 _startPt;
		[QUADATO.Harness.Common.Persistence.Serialized("ept")] private Point3 _endPt;
		[QUADATO.Harness.Common.Persistence.Serialized("sbr")] private float _startBR;
		[QUADATO.Harness.Common.Persistence.Serialized("ebr")] private float _endBR;
		[QUADATO.Harness.Common.Persistence.Serialized("srel")] private SegPointRelList _startRels;
		[QUADATO.Harness.Common.Persistence.Serialized("erel")] private SegPointRelList _endRels;
		[QUADATO.Harness.Common.Persistence.Serialized("obeza")] private float _obesity;

		/// <summary>
		/// This flag is not persisted. Both constructors set it to true, and Recompute copies it to
		/// the new instance.
		/// </summary>
		[NonSerialized]
		private bool _validBR;

		#region Getter

		public Point3 StartPoint => _startPt;

		public Point3 EndPoint => _endPt;

		public float StartBendRadius => _startBR;

		public float EndBendRadius => _endBR;

		public List<SegPointRel> StartRelations => _startRels;

		public List<SegPointRel> EndRelations => _endRels;

		public float Obesity => _obesity;

		public bool ValidBendR
		{
			get => _validBR;
			set => _validBR = value;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Points, relation lists and obesity keep their defaults here, so both relation lists stay
		/// null. Recompute assigns every field after calling this.
		/// </summary>
		public HSegmentInfo() { _validBR = true; _startBR = _endBR = 0; }

		public HSegmentInfo(Point3 startPoint, Point3 endPoint,
							float startBR, float endBR,
							List<SegPointRel> startRels, List<SegPointRel> endRels,
							float obesity)
		{
			_validBR = true;
			_startPt = startPoint;
			_endPt = endPoint;
			_startBR = startBR;
			_endBR = endBR;
			// The incoming lists are copied into new SegPointRelList instances, so later changes
			// to the caller's lists do not reach this object. SegPointRel is a struct, so each
			// element is copied by value. Neither list may be null, because the List copy
			// constructor rejects null.
			_startRels = new SegPointRelList(startRels);
			_endRels = new SegPointRelList(endRels);
			_obesity = obesity;
		}

		#endregion Constructors

		/// <summary>
		/// The original instance is left untouched, and callers must use the returned copy.
		/// </summary>
		public HSegmentInfo Recompute(Matrix4 posMtx)
		{
			HSegmentInfo m = new HSegmentInfo();
			m._startPt = posMtx * _startPt;
			m._endPt = posMtx * _endPt;
			// Radii and obesity are copied, not transformed, so a scaling matrix leaves them at
			// their old values.
			m._startBR = _startBR;
			m._endBR = _endBR;
			m._startRels = new SegPointRelList();
			foreach (SegPointRel t in _startRels)
			{
				m._startRels.Add(t.Recompute(posMtx));
			}
			m._endRels = new SegPointRelList();
			foreach (SegPointRel t in _endRels)
			{
				m._endRels.Add(t.Recompute(posMtx));
			}

			m._obesity = _obesity;
			m._validBR = _validBR;

			return m;
		}
	}
}
