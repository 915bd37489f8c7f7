/*
 * Draws a decorative outline along two parallel edges of a pattern-filled item. Create reads the
 * current PatternOutline settings and shifts the start and end bend data (the inherited
 * _cptsS1/_cptsS2/_cptsE1/_cptsE2) by the outline offset. It then joins each start/end pair into a
 * chain of arc points and line end points. When hatch width plus spacing is positive, each chain
 * becomes a profile of teeth, slashes, waves, lobes or dots, and DrawOutline sends the result to
 * the GraphicsLibrary singleton. Drawing also changes the inherited _Color and _Pattern fields as
 * a side effect.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Input;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern
{
	[Serializable, SerializedClass("r2_patternoutline")]
	public class R2DPatternOutline : R2DPatternBase
	{
		/// <summary>
		/// Read only by Create, where it bounds how far a negative outline offset may go.
		/// </summary>
		public float Obesity { get; set; }

		/// <summary>
		/// Stored under the "outline" key; set by the second constructor or by SetFillPattern, and
		/// null means Create draws nothing.
		/// </summary>
		[Serialized("outline")]
		protected PatternOutline outline;

		/// <summary>
		/// Only marks the content as line and edge; unlike the other constructor it leaves the
		/// outline null and does not call Register.
		/// </summary>
		public R2DPatternOutline()
		{
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;
		}

		public R2DPatternOutline( QUADATO.Harness.Core.Appearance.Pattern pattern, PatternOutline patternOutline ) : base( pattern )
		{
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;
			outline = patternOutline;
			Register();
		}

		protected override void Create()
		{
			// Every setting that is absent stays at zero or false, so an outline without an
			// Enabled value is never drawn.
			float outlineOffset = 0;
			float outlineThickness = 0;
			float outlineHatchWidth = 0;
			float outlineHatchSpacing = 0;
			bool outlineEnabled = false;
			bool outlineBaseline = false;

			if ( outline == null || !Visible )
				return;
			if ( outline.Offset != null )
				outlineOffset = outline.Offset.Value.SIValue;
			if ( outline.Thickness != null )
				outlineThickness = outline.Thickness.Value.SIValue;
			if ( outline.Enabled != null )
				outlineEnabled = outline.Enabled.Value;
			if ( outline.Baseline != null )
				outlineBaseline = outline.Baseline.Value;
			if ( outline.Width != null )
				outlineHatchWidth = (float)outline.Width.Value;
			if ( outline.Spacing != null )
				outlineHatchSpacing = (float)outline.Spacing.Value;
			if ( !outlineEnabled )
				return;
			// Negative offsets are clamped just short of half of Obesity; for example, Obesity 0.2
			// gives a limit of -0.1 + 0.001 = -0.099.
			var minOffset = (-1) * ( Obesity / 2 ) + 0.001f;
			// The sum serves both as the arc sampling step for CreateOutline and as the switch for
			// hatching: zero means the plain chains are drawn.
			var segLen = outlineHatchWidth + outlineHatchSpacing;
			if ( outlineOffset < minOffset )
				outlineOffset = minOffset;
			// Entry 0 of each offset pair feeds the first chain and entry 1 the second, so each
			// chain runs from a start bend to the matching end bend.
			List<ComputesPts> cpts = ModifyPointWithOffset( _cptsS1, _cptsS2, outlineOffset );
			List<ComputesPts> cpts2 = ModifyPointWithOffset( _cptsE1, _cptsE2, outlineOffset );
			List<Point3> pts1 = CreateOutline( cpts[0], cpts2[0], segLen );
			List<Point3> pts2 = CreateOutline( cpts[1], cpts2[1], segLen );
			// Line width is set before any polyline or circle is inserted, so it applies to every
			// shape drawn here.
			GraphicsLibrary.Instance.SetLineWidth( outlineThickness, true );

			if ( segLen > 0 ) {
				// The fixed signs make the two chains' profiles rise toward opposite sides of
				// their paths.
				GetOrientationOfHatch( pts1, pts2, out var normalSide1, out var normalSide2 );
				List<Point3> pntsH = CreateOutlineType( pts1, normalSide1 );
				List<Point3> pntsH2 = CreateOutlineType( pts2, normalSide2 );

				// With the baseline flag, the unhatched chains are drawn first, under the hatch
				// profile.
				if ( outlineBaseline && Visible ) {
					DrawOutline( pts1 );
					DrawOutline( pts2 );
				}
				// The chains are replaced so that the shared draw step below outputs the hatch
				// profile rather than the plain path.
				pts1 = pntsH;
				pts2 = pntsH2;
			}

			if ( Visible ) {
				DrawOutline( pts1 );
				DrawOutline( pts2 );
			}
			// Colour and line pattern are chosen after the shapes are inserted; when validBR is
			// false, the item is marked red with a solid pattern.
			if ( !validBR ) {
				_Color = FlexColor.Red;
				_Pattern = LPattern.Solid;
				GraphicsLibrary.Instance.SetLinePattern( LPattern.Solid, 0, 0 );
			}
			else {
				_Pattern = LPattern.Continuous;
				GraphicsLibrary.Instance.SetLinePattern( LPattern.Continuous, 0, 0 );
			}
		}

		enum GlueDirEnum
		{
			Near,
			Far
		}

		public override void FlipPoints( FlipMethod flip, Point3 center )
		{
		}

		/// <summary>
		/// Returns two ComputesPts, the first derived from cpts1 and the second from cpts2. A zero
		/// offset returns the inputs themselves without cloning, and otherwise only the clones are
		/// changed.
		/// </summary>
		List<ComputesPts> ModifyPointWithOffset( ComputesPts cpts1, ComputesPts cpts2, float offset )
		{
			if ( offset.Equals( 0 ) )
				return new List<ComputesPts> { cpts1, cpts2 };
			var lcpts1 = cpts1.Clone();
			var lcpts2 = cpts2.Clone();

			// Both sides are bends here. If their centres lie on opposite sides of the
			// start-to-end line, each side's radius moves in the direction from
			// GetArcDirectionForTturn.
			if ( cpts1.IsValidForArc() && !cpts1.BendR.Equals( 0f ) && cpts2.IsValidForArc() && !cpts2.BendR.Equals( 0 ) ) {
				var exit1Orientation = Math2D.Orientation( _startPoint, _endPoint, cpts1.BendC );
				var exit2Orientation = Math2D.Orientation( _startPoint, _endPoint, cpts2.BendC );
				if ( exit1Orientation != exit2Orientation ) {

					OffsetComputedPts( ref lcpts1, GetArcDirectionForTturn( cpts1 ) * offset );
					OffsetComputedPts( ref lcpts2, GetArcDirectionForTturn( cpts2 ) * offset );
				}
				else {
					// Centres on the same side: when R1 < R2, the smaller arc shrinks and the
					// larger grows, so R1=2, R2=3 with offset 0.1 become 1.9 and 3.1. When R1 ≥
					// R2, the signs invert, so R1 grows and R2 shrinks.
					int isrc1 = cpts1.BendR < cpts2.BendR ? 1 : -1;
					OffsetComputedPts( ref lcpts1, isrc1 * ( -offset ) );
					OffsetComputedPts( ref lcpts2, isrc1 * offset );
				}
				return new List<ComputesPts> { lcpts1, lcpts2 };
			}

			bool cpts1Corrected = false;
			bool cpts2Corrected = false;
			// With at most one bend, each bend is pulled inward by the offset, and a straight side
			// has only its cross point moved.
			if ( cpts1.IsValidForArc() && !cpts1.BendR.Equals( 0f ) ) {
				OffsetComputedPts( ref lcpts1, ( -offset ) );
				cpts1Corrected = true;
			}
			if ( cpts2.IsValidForArc() && !cpts2.BendR.Equals( 0f ) ) {
				OffsetComputedPts( ref lcpts2, ( -offset ) );
				cpts2Corrected = true;
			}
			if ( !cpts1Corrected ) {
				lcpts1.CrossPt = GetCrossPoint( cpts1.CrossPt, offset, cpts2, cpts2Corrected );
			}
			if ( !cpts2Corrected ) {
				lcpts2.CrossPt = GetCrossPoint( cpts2.CrossPt, offset, cpts1, cpts1Corrected );
			}

			return new List<ComputesPts> { lcpts1, lcpts2 };
		}

		/// <summary>
		/// Builds the normal of the start-to-end line, signed toward the side where nonArcPoint
		/// lies, and moves the point by offset along it. It then asks GetCrossLinesPoint for the
		/// crossing of that normal through the shifted point with a line through the original point
		/// perpendicular to its direction from the nearer of the start and end points.
		/// </summary>
		private Point3 GetCrossPoint(Point3 nonArcPoint, float offset, ComputesPts arcPts, bool arc2Exits) {
			var v = new Vector3(_startPoint, _endPoint);
			var orient = Math2D.Orientation(_startPoint, _endPoint, nonArcPoint);
			var normal = new Vector3(-1*orient * v.y, orient * v.x , v.z);
			var ro1 = Math2D.GetRelativePoint(nonArcPoint,normal, offset);
			var sp = _startPoint;
			var dist0 = Math3D.Distance(_startPoint, nonArcPoint);
			var dist1 = Math3D.Distance(_endPoint, nonArcPoint);
			if (dist0 > dist1) sp = _endPoint;
			var v1 = new Vector3(sp, nonArcPoint);
			var normal1 = new Vector3(-v1.y, v1.x, v1.z);			
			var point = Math2D.GetCrossLinesPoint(ro1, normal, nonArcPoint, normal1);
			return point;
		}

		//Calculates tangential corrected orientation of outer spans (cpts1, cpts2)
		int GetArcDirectionForTturn( ComputesPts cpts )
		{
			// The start point is the reference unless the bend centre is off the line from the
			// start point to the bend point, in which case the end point is used instead.
			var sp = _startPoint;
			var cp = cpts.BendPt;

			if ( Math2D.Orientation( _startPoint, cp, cpts.BendC ) != 0 ) sp = _endPoint;
			var dist5 = Math3D.Distance( sp, cpts.BendC );
			var dist6 = Math3D.Distance( sp, cpts.BendPt );
			// Returns 1 when the centre is nearer the reference than the bend point, and -1
			// otherwise; Create multiplies the offset by this result.
			if ( dist5 < dist6 ) return 1;
			return -1;
		}

		void GetOrientationOfHatch( List<Point3> pts1, List<Point3> pts2, out int orientation1, out int orientation2 )
		{
			// Always returns 1 for the first chain and -1 for the second, whatever the lists
			// contain; CreateOutlineType multiplies these into each segment normal.
			int sign1 = 1;
			int sign2 = -1;
			orientation1 = sign1;
			orientation2 = sign2;
		}

		void OffsetComputedPts( ref ComputesPts cpts, float offset )
		{
			// The radius grows by offset. BendPt and CrossPt move the same distance along their
			// rays from the centre, so a negative offset pulls them inward. If the centre or bend
			// point is invalid, only the radius changes.
			cpts.BendR = cpts.BendR + offset;
			if ( cpts.BendC.IsValid() && cpts.BendPt.IsValid() ) {
				Vector3 v1 = new Vector3( cpts.BendC, cpts.BendPt );
				Vector3 v3 = new Vector3( cpts.BendC, cpts.CrossPt );
				cpts.BendPt = Math2D.GetRelativePoint( cpts.BendPt, v1, offset );
				cpts.CrossPt = Math2D.GetRelativePoint( cpts.CrossPt, v3, offset );
			}
		}

		public override void SetFillPattern( QUADATO.Harness.Core.Appearance.Pattern fillPattern )
		{
			// Only the first outline of the pattern is used; a null pattern or an empty list
			// leaves outline null, so nothing is drawn.
			outline = fillPattern?.Outlines.FirstOrDefault();
			base.SetFillPattern( fillPattern );
		}

		private void DrawOutline( List<Point3> pts )
		{
			// The height default matters only for ROUND, where each dot's radius is half the
			// height, 0.005 by default.
			float outlineHeight = 0.010f;
			if ( outline.Height != null )
				outlineHeight = outline.Height.Value.SIValue;
			if ( outline.Color != null ) {
				var color = outline.Color.Value;
				_Color = new FlexColor( color.R, color.G, color.B );
				GraphicsLibrary.Instance.SetColor( GRAPH_TYPE.ALL, Color );
			}
			if ( outline.OutlineType != null ) {

				switch ( outline.OutlineType.Value ) {
					// ROUND draws a circle at every point except the last and returns without any
					// polyline.
					case OutlineType.ROUND:
						for ( int k = 0; k < pts.Count - 1; k++ ) {
							GraphicsLibrary.Instance.InsertCircle( pts[k], outlineHeight * 0.5f );
						}
						return;
				}
			}
			// Invalid points are dropped before the polyline is built, and a chain needs at least
			// two points to be drawn.
			if ( pts.Count > 1 ) {
				List<Point3> p = new List<Point3>();
				for ( int k = 0; k < pts.Count; k++ ) {
					if ( pts[k].IsValid() ) {
						p.Add( pts[k] );
					}
				}

				if ( p.Count > 0 ) {
					GraphicsLibrary.Instance.InsertPolyline( p.ToArray() );
				}
			}
		}

		private List<Point3> CreateOutlineType( List<Point3> pnts, int normalSide )
		{

			Point3ListUnique ret = new Point3ListUnique();
			// Each segment is stepped in strides of width plus spacing; with the defaults (width
			// 0.01, spacing 0), a 0.05 segment gives ceil(0.05/0.01) = 5 steps.
			float outlineWidth = 0.010f;
			float outlineHeight = 0.010f;
			float outlineSpacing = 0.000f;
			if ( outline.Width != null )
				outlineWidth = outline.Width.Value.SIValue;
			if ( outline.Height != null )
				outlineHeight = outline.Height.Value.SIValue;
			if ( outline.Spacing != null )
				outlineSpacing = (float)outline.Spacing.Value;

			// LINE hatching with a spacing below 0.02 is widened to 0.1, which only coarsens the
			// stepping, since that case re-adds the segment ends.
			if ( outline.OutlineType != null && outline.OutlineType.Value == OutlineType.LINE && outlineSpacing < 0.02 ) {
				outlineSpacing = 0.100f;
			}
			for ( int i = 0; i < pnts.Count() - 1; i++ ) {
				Point3 p1 = pnts[i];
				Point3 p2 = pnts[i + 1];
				Vector3 v1 = new Vector3( p1, p2 );
				Vector3 vn1 = ( (float)normalSide ) * new Vector3( v1.y, -v1.x, 0 );
				float d = Math3D.Distance( p1, p2 );
				float segLen = outlineWidth + outlineSpacing;
				// A zero stride falls back to 0.005 so that the step count stays finite.
				if ( segLen == 0 )
					segLen = 0.005f;
				var szCnt = 0;
				if ( d != 0 && segLen != 0 )
					szCnt = (int)Math.Ceiling( d / segLen );
				for ( int k = 0; k < szCnt; k++ ) {
					float incrLen = k * segLen;
					Point3 p3 = new Point3( p1 );
					if ( incrLen > 0 ) {
						p3 = Math3D.GetRelativePoint( p1, v1, incrLen );
					}
					// A step point beyond the segment end emits the end point and stops this
					// segment.
					if ( Math3D.Distance( p1, p3 ) > Math3D.Distance( p1, p2 ) ) {
						if ( k == 0 ) {
							ret.Add( p1 );
						}
						ret.Add( p2 );
						break;
					}
					// If OutlineType is null, no case matches and the segment contributes no
					// points; only the final point added after the loop remains.
					switch ( outline.OutlineType ) {
						// Right-triangle tooth: base, then a point raised at the start, then the
						// clamped point one width ahead. When the tooth would reach the segment
						// end, only that end is added.
						case OutlineType.SQARE_BACK_SLASH:
							{
								ret.Add( p3 );
								if ( IsPointInDistance( p1, p2, Math3D.GetRelativePoint( p3, v1, outlineWidth ) ) ) {
									ret.Add( Math3D.GetRelativePoint( p3, vn1, outlineHeight ) );
									var p4 = Math3D.GetRelativePoint( p3, v1, outlineWidth );
									ret.Add( Math3D.Distance( p1, p4 ) > d ? p2 : p4 );
								}
								else {
									ret.Add( p2 );
								}
							}
							break;
						// Mirror of the previous tooth: the raised point sits above the far end of
						// the step.
						case OutlineType.SQARE_SLASH:
							{
								ret.Add( p3 );
								if ( IsPointInDistance( p1, p2, Math3D.GetRelativePoint( p3, v1, outlineWidth ) ) ) {
									var p4 = Math3D.GetRelativePoint( p3, v1, outlineWidth );
									if ( Math3D.Distance( p1, p4 ) > d ) p4 = p2;
									ret.Add( Math3D.GetRelativePoint( p4, vn1, outlineHeight ) );
									ret.Add( p4 );
								}
								else {
									ret.Add( p2 );
								}
							}
							break;
						// Triangle tooth whose apex is raised above the midpoint of the step.
						case OutlineType.SQARE_BACK_AND_FOLWARD_SLASH:
							{
								ret.Add( p3 );
								if ( IsPointInDistance( p1, p2, Math3D.GetRelativePoint( p3, v1, outlineWidth ) ) ) {
									var p4 = Math3D.GetRelativePoint( p3, v1, outlineWidth );
									if ( Math3D.Distance( p1, p4 ) > d ) p4 = p2;
									var p5 = Math2D.GetPointBetween( p3, p4 );
									ret.Add( Math3D.GetRelativePoint( p5, vn1, outlineHeight ) );
									ret.Add( p4 );
								}
								else {
									ret.Add( p2 );
								}
							}
							break;
						// Rectangular tooth: base, raised base, raised far corner, far corner,
						// with the far corner clamped to the segment end.
						case OutlineType.RECTANGLE:
							{
								ret.Add( p3 );
								if ( IsPointInDistance( p1, p2, Math3D.GetRelativePoint( p3, v1, outlineWidth ) ) ) {
									var p4 = Math3D.GetRelativePoint( p3, vn1, outlineHeight );
									ret.Add( p4 );
									Point3 p6 = CorrectDistance( p1, p2, d, Math3D.GetRelativePoint( p3, v1, outlineWidth ) );
									var p5 = Math3D.GetRelativePoint( p6, vn1, outlineHeight );
									ret.Add( p5 );
									ret.Add( p6 );
								}
								else {
									ret.Add( p2 );
								}
							}
							break;
						// Emits the midpoint of the stride, clamped to the segment end, as a dot
						// centre; DrawOutline turns these points into circles.
						case OutlineType.ROUND:
							{
								var p4 = CorrectDistance( p1, p2, d, Math3D.GetRelativePoint( p3, v1, outlineWidth + outlineSpacing ) );
								if ( IsPointInDistance( p1, p2, p4 ) ) {
									var p5 = Math2D.GetPointBetween( p3, p4 );
									ret.Add( p5 );
								}
								var p6 = Math2D.GetPointBetween( p3, p4 );
								ret.Add( p6 );
							}
							break;
						case OutlineType.LINE:
							{
								ret.Add( p1 );
								ret.Add( p2 );
							}
							break;
						// Two half-width sine lobes, the second mirrored to the opposite side,
						// closed by the clamped point one full width ahead.
						case OutlineType.WAVE:
							{
								if ( IsPointInDistance( p1, p2, Math3D.GetRelativePoint( p3, v1, outlineWidth ) ) ) {
									var p4 = Math3D.GetRelativePoint( p3, v1, outlineWidth * 0.5f );
									ret.AddRange( GenerateSin( p3, p4, vn1, outlineWidth * 0.5f, outlineHeight, p1, p2, d ) );
									var p5 = Math3D.GetRelativePoint( p4, v1, outlineWidth * 0.5f );
									ret.AddRange( GenerateSin( p4, p5, vn1 * -1, outlineWidth * 0.5f, outlineHeight, p1, p2, d ) );
									var p6 = CorrectDistance( p1, p2, d, Math3D.GetRelativePoint( p3, v1, outlineWidth ) );
									ret.Add( p6 );
								}
								else {
									ret.Add( p3 );
									ret.Add( p2 );
								}
							}
							break;
						// One sine lobe spanning the full width, closed like WAVE.
						case OutlineType.ARC:
							{
								if ( IsPointInDistance( p1, p2, Math3D.GetRelativePoint( p3, v1, outlineWidth ) ) ) {
									var p4 = Math3D.GetRelativePoint( p3, v1, outlineWidth );
									ret.AddRange( GenerateSin( p3, p4, vn1, outlineWidth, outlineHeight, p1, p2, d ) );
									var p6 = CorrectDistance( p1, p2, d, Math3D.GetRelativePoint( p3, v1, outlineWidth ) );
									ret.Add( p6 );
								}
								else {
									ret.Add( p3 );
									ret.Add( p2 );
								}
							}
							break;
					}
				}
			}
			// The chain's last point is always appended, because the stepping above stops short of
			// each segment end.
			if ( pnts.Count > 0 ) {
				ret.Add( pnts.Last() );
			}
			return ret.GetList();
		}

		/// <summary>
		/// Samples 12 points at i·width/12 for i = 0..11, each clamped to the segment end and
		/// raised by hght·sin(πi/12). The raise peaks at i=6 and reaches only sin(11π/12) ≈ 0.26 at
		/// the last sample, so the lobe is closed by the caller's next point.
		/// </summary>
		private List<Point3> GenerateSin( Point3 p1, Point3 p2, Vector3 vN, float width, float hght, Point3 sp, Point3 ep, float length )
		{
			var ret = new List<Point3>();
			var vdir = new Vector3( p1, p2 );
			var wdth = width / 12.0f;
			for ( int i = 0; i < 12; i++ ) {
				var int1 = wdth * i;
				var p = Math3D.GetRelativePoint( p1, vdir, int1 );
				p = CorrectDistance( sp, ep, length, p );
				var y = (float)Math.Sin( ( Math.PI / 12.0f ) * i );
				var temp = Math3D.GetRelativePoint( p, vN, hght * y );
				ret.Add( temp );
			}
			return ret;
		}

		/// <summary>
		/// Compares straight distances from sp rather than positions along the line; a point
		/// farther from sp than ep is replaced by ep.
		/// </summary>
		private Point3 CorrectDistance( Point3 sp, Point3 ep, float length, Point3 p1 )
		{
			if ( Math3D.Distance( sp, p1 ) > Math3D.Distance( sp, ep ) ) {
				p1 = ep;
			}
			return p1;
		}

		/// <summary>
		/// Strict comparison: a point exactly as far as the segment end counts as out of range.
		/// </summary>
		private bool IsPointInDistance( Point3 sp, Point3 ep, Point3 p1 )
		{
			return Math3D.Distance( sp, ep ) > Math3D.Distance( sp, p1 );
		}

		private Point3[] GlueArcToPoint( Point3[] arcPoints, Point3 gluePoint, GlueDirEnum glueType )
		{
			Point3[] arcPointArr = arcPoints;

			// With Far, the array is reversed unless its first point is strictly farther from
			// gluePoint, so it ends nearest that point. With Near, it is reversed only when the
			// first point is farther, so it starts nearest.
			bool nearType = ( glueType == GlueDirEnum.Far ) ^ ( Math3D.Distance( arcPoints.First(), gluePoint ) > Math3D.Distance( arcPoints[arcPoints.Count() - 1], gluePoint ) );
			if ( nearType )
				arcPointArr = arcPoints.Reverse().ToArray();
			return arcPointArr;
		}

		private List<Point3> CreateOutline( ComputesPts _cptsS, ComputesPts _cptsE, float segLen )
		{
			var ret = new Point3ListUnique();

			// The start arc is ordered to end at its own line end point. The end arc is ordered to
			// begin nearest the last point so far, which keeps the chain continuous. A side with
			// no arc contributes only its line end point.
			var arcPoints = InsertEllipticalArc( ref _cptsS, segLen );
			if ( arcPoints != null && arcPoints.Count() > 0 ) {
				arcPoints = GlueArcToPoint(arcPoints, _cptsS.GetLineEndPt(), GlueDirEnum.Far );
				ret.AddRange( arcPoints );
			}
			else {
				ret.Add( _cptsS.GetLineEndPt() );
			}

			arcPoints = InsertEllipticalArc( ref _cptsE, segLen );
			if ( arcPoints != null && arcPoints.Count() > 0 ) {
				arcPoints = GlueArcToPoint( arcPoints, ret.Last(), GlueDirEnum.Near );
				ret.AddRange( arcPoints );
			}
			else {
				ret.Add( _cptsE.GetLineEndPt() );
			}
			return ret.GetList();
		}

		private List<Point3> OffsetOutline( Point3 startPoint, Point3 endpoint, float offset, List<Point3> pnts )
		{
			var rpts = new List<Point3>();

			var vstart = new Vector3( startPoint, pnts.First() );
			var vend = new Vector3( endpoint, pnts.Last() );
			var vdir = vstart + vend;
			var p0 = Math3D.GetRelativePoint( pnts[0], vstart, offset );
			if ( p0.IsValid() )
				rpts.Add( p0 );

			for ( int i = 1; i < pnts.Count - 1; i++ ) {
				var v1 = new Vector3( pnts[i], pnts[i - 1] );
				var v2 = new Vector3( pnts[i], pnts[i + 1] );
				v1.Normalize();
				v2.Normalize();
				var vmid = v1 + v2;
				var pl = Math2D.GetRelativePoint( pnts[i], vmid, offset );
				var pr = Math2D.GetRelativePoint( pnts[i], vmid * -1f, offset );

				var angl = Math3D.GetAngleFrom2Vectors( vdir, vmid );
				var angr = Math3D.GetAngleFrom2Vectors( vdir, vmid * -1f );
				rpts.Add( angl < angr ? pl : pr );
			}
			p0 = Math3D.GetRelativePoint( pnts.Last(), vend, offset );
			if ( p0.IsValid() )
				rpts.Add( p0 );
			return rpts;
		}

		private Vector3 GetUpright2DV( Vector3 v, Vector3 vn )
		{
			var t1 = v.GetUpright2DV();
			if ( Math3D.GetAngleFrom2Vectors( vn, t1 ) > Math3D.GetAngleFrom2Vectors( vn, t1 * -1f ) )
				t1 *= -1f;
			return t1;
		}

		private List<Point3> GetPointsUnique( List<Point3> points )
		{
			List<Point3> ret = new List<Point3>();
			for ( int i = 0; i < points.Count(); i++ ) {
				if ( i == 0 )
					ret.Add( points[i] );
				else
				if ( points[i].IsZero() || !points[i].EqualsWithEps( ret[ret.Count() - 1] ) )
					ret.Add( points[i] );
			}
			return ret;
		}

		private Point3[] InsertEllipticalArc( ref ComputesPts cpts, float segLen ) {
			Point3[] result = null;
			// Returns null, not an empty array, unless the centre and bend point are valid and the
			// radius is not NaN.
			if ( cpts.BendC.IsValid() && cpts.BendPt.IsValid() && ( !float.IsNaN( cpts.BendR ) ) ) {
				float arcStartAngle;
				float arcEndAngle;
				GetAnglesFromComputesPts( cpts, out arcStartAngle, out arcEndAngle );
				result = ( Math2D.GenerateArcPoints( cpts.BendC, cpts.BendR, arcStartAngle, arcEndAngle, segLen ) );
			}
			return result;
		}

		void GetAnglesFromComputesPts( ComputesPts cpts, out float startAngle, out float endAngle )
		{
			// If the sweep from the cross-point angle to the bend-point angle, wrapped to a full
			// turn, exceeds π, the angles are swapped so the shorter arc is generated. For
			// example, start 0 and end 3π/2 become start 3π/2 and end 0, a π/2 sweep.
			float startA = Math2D.GetAngleFromXAxis( cpts.BendC, cpts.CrossPt );
			float endA = Math2D.GetAngleFromXAxis( cpts.BendC, cpts.BendPt );
			if ( AngleUtils.AngleWrapTo2Pi( endA - startA ) > Math.PI ) {
				float temp = endA;
				endA = startA;
				startA = temp;
			}
			startAngle = startA;
			endAngle = endA;
		}
	}
}
