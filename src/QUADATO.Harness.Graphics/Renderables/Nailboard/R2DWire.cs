/*
 * Turns a wire's list of segment infos into drawable polygon segments and passes them to the
 * wire's child renderables. CreatePolygonSegments builds one WirePolygonSegment per segment info.
 * Hidden segments become placeholders, segments longer than their chord become arcs or loops, and
 * straight segments are shortened by their stripping lengths while start and end data are
 * recorded. UpdateSubRenderables then gives those polygons, the width and render priorities to the
 * contour, strip, polygon-segment and wire-end children. Every path that changes segments calls
 * CreatePolygonSegments before UpdateSubRenderables and then requests an update. Segment infos are
 * kept in local form: GetSegmentInfos applies the placement matrix and UpdateSegments applies its
 * inverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.LibEntities;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
	/// <summary>
	/// 2D wire renderable.
	/// </summary>
	/// <seealso cref="BaseWorkStatic2DRenderable">
	/// </seealso>
	[Serializable]
	[SerializedClass( "r2_wire" )]
	public class R2DWire : BaseWorkStatic2DRenderable, I2DFillingExportable
	{
		/// <summary>
		/// Graph type of the renderable.
		/// </summary>
		private const GRAPH_TYPE graphType = GRAPH_TYPE.ALL;

		/// <summary>
		/// Number of points on the arc.
		/// </summary>
		private const int ArcNumPoints = 36;

		/// <summary>
		/// True if enable updating of wire component renderable, contains fiber and coating renderables as children,
		/// false otherwise.
		/// </summary>
		public static bool CanUpdate = true;

		/// <summary>
		/// Wire's segment infos.
		/// </summary>
		[Serialized( "sginf" )] private WSegmentInfoList _segmentInfos;

		/// <summary>
		/// Wire's spline tying orient.
		/// </summary>
		[Serialized( "ori" )] private int _orient;

		/// <summary>
		/// The core-size of wire.
		/// </summary>
		[Serialized( "coreSize" )] private ValueHolder _coreSize;

		/// <summary>
		/// Polygon segments of the wire.
		/// </summary>
		[NonSerialized] private List<WirePolygonSegment> _polygonSegments;

		/// <summary>
		/// The wire data from the starting point.
		/// </summary>
		[NonSerialized] private WireEndData _wireStart;

		/// <summary>
		/// The wire data from the end point.
		/// </summary>
		[NonSerialized] private WireEndData _wireEnd;

		/// <summary>
		/// Gets obesity of wire.
		/// </summary>
		public float Obesity
		{
			get
			{
				// Reports the first segment's obesity, or 0 when there are no segments.
				if ( _segmentInfos.Count > 0 )
				{ return _segmentInfos[ 0 ].Obesity; }

				return 0f;
			}
		}
		/// <summary>
		/// See <see cref="IRenderable.Color"/>.
		/// </summary>
		public override FlexColor Color
		{
			get { return base.Color; }
			set
			{
				base.Color = value;
				// Besides applying the action to polygon-segment children, UpdateSubWireSegments
				// also refreshes the width and polygons of contour and strip children.
				UpdateSubWireSegments( a => a.Color = value );
			}
		}

		/// <summary>
		/// See <see cref="IRenderable.Pattern"/>.
		/// </summary>
		public override LPattern Pattern
		{
			get { return base.Pattern; }
			set
			{
				base.Pattern = value;
				UpdateSubWireSegments( a => a.Pattern = value );
			}
		}

		/// <summary>
		/// See <see cref="IRenderable.Width_VH"/>.
		/// </summary>
		public override ValueHolder Width_VH
		{
			get { return base.Width_VH; }
			set
			{
				base.Width_VH = value;
				UpdateSubWireSegments( a => a.Width_VH = value );
			}
		}

		/// <summary>
		/// See <see cref="IRenderable.Width"/>.
		/// </summary>
		public override float Width
		{
			get { return base.Width; }
			set
			{
				base.Width = value;
				UpdateSubWireSegments( a => a.Width = value );
			}
		}

		/// <summary>
		/// See <see cref="IRenderable.FlipPoints"/>.
		/// </summary>
		public override void FlipPoints( FlipMethod flip, Point3 center )
		{
		}

		/// <summary>
		/// An empty constructor.
		/// </summary>
		public R2DWire()
		{
			_ContentType = GRAPH_TYPE.ALL;
		}

		/// <summary>
		/// Constructor with wire's segment infos.
		/// </summary>
		/// < param name="segmentInfos">Wire's segment infos.</param>
		/// < param name="register">Register in repository.</param>
		public R2DWire( List<WSegmentInfo> segmentInfos, bool register )
		{
			_segmentInfos = new WSegmentInfoList( segmentInfos );
			_Selectable = true;
			_Highlightable = true;
			_ContentType = GRAPH_TYPE.ALL;

			// Init sets _orient randomly to +1 or -1. This picks the side of the chord toward
			// which a sagging segment is drawn in CreatePolygonSegments, and because _orient is
			// serialized the side is kept across reloads.
			Init();
			if ( register )
			{ Register(); }
		}

		/// <summary>
		/// Constructor with wire's parameters.
		/// </summary>
		/// < param name="segmentInfos">Wire's segment infos.</param>
		/// < param name="width">Wire's width.</param>
		/// < param name="coreSize">Wire's core size.</param>
		/// <param name="pattern">Wire's pattern.</param>
		/// < param name="color">Wire's color.</param>
		/// < param name="register">Register in repository.</param>
		public R2DWire( List<WSegmentInfo> segmentInfos, float width, ValueHolder coreSize,
			LPattern pattern, FlexColor color, bool register )
		{
			_segmentInfos = new WSegmentInfoList( segmentInfos );
			_Selectable = true;
			_Highlightable = true;
			_Width = width;
			_coreSize = coreSize;
			_Pattern = pattern;
			_Color = color;
			_ContentType = GRAPH_TYPE.ALL;

			Init();
			if ( register )
			{ Register(); }
		}

		/// <summary>
		/// Initialize the wire.
		/// </summary>
		private void Init()
		{ _orient = new Random().NextDouble() < 0.5 ? 1 : -1; }

		/// <summary>
		/// See <see cref="IRenderable.AfterFullLoad"/>.
		/// </summary>
		public override void AfterFullLoad()
		{
			base.AfterFullLoad();
			// Obsolete children are collected first and removed afterwards, so Children is not
			// modified while it is being enumerated.
			List<Obsolete_R2DWSegment> renderablesToBeDeleted = new List<Obsolete_R2DWSegment>();
			bool isInvalidated = false;
			foreach ( Obsolete_R2DWSegment renderable in Children.OfType<Obsolete_R2DWSegment>() )
			{
				renderablesToBeDeleted.Add( renderable );
				isInvalidated = true;
			}

			// Only when obsolete children were found is a new child set built: one contour, one
			// polygon segment, and a start and an end marker.
			if ( isInvalidated )
			{
				foreach ( Obsolete_R2DWSegment renderable in renderablesToBeDeleted )
				{
					Remove( renderable );
					renderable.Dispose();
				}

				R2DWireContour cont = new R2DWireContour( true );
				cont.RenderPriority = GetRenderablePriorityByType( cont );
				Add( cont );
				R2DWirePolygonSegment polygonSegment = new R2DWirePolygonSegment( true );
				polygonSegment.RenderPriority = GetRenderablePriorityByType( polygonSegment );
				polygonSegment.Color = Color;
				Add( polygonSegment );

				R2DWireEnd wireStart = new R2DWireEnd( WireEndType.Start, true );
				R2DWireEnd wireEnd = new R2DWireEnd( WireEndType.End, true );
				wireStart.RenderPriority = wireEnd.RenderPriority = GetRenderablePriorityByType( wireStart );
				Add( wireStart );
				Add( wireEnd );

				// Polygons are built before UpdateSubRenderables so the new children receive them.
				CreatePolygonSegments();
				UpdateSubRenderables();
				_TryUpdate( RenderableUpdateType.Geometry );
			}
		}

		/// <summary>
		/// See <see cref="IRenderable.AfterEstablished"/>.
		/// </summary>
		public override void AfterEstablished()
		{
			base.AfterEstablished();

			// The polygon segments and wire end data are not serialized, so they are rebuilt here
			// from the serialized segment infos.
			CreatePolygonSegments();

			UpdateSubRenderables();
		}

		/// <summary>
		/// See <see cref="BaseChildRenderable.GetOptimalHookUpPoint"/>.
		/// </summary>
		public override Point3 GetOptimalHookUpPoint( HookUpOption option )
		{
			if ( _segmentInfos != null && _segmentInfos.Count > 0 )
			{
				int i;
				float obesity;
				Point3 initPoint, endPoint;
				// RightInput works from the last segment toward its end point. Otherwise the first
				// segment is used reversed, so endPoint is that segment's start.
				if ( option == HookUpOption.RightInput )
				{
					i = _segmentInfos.Count - 1;
					initPoint = _segmentInfos[ i ].StartPoint;
					endPoint = _segmentInfos[ i ].EndPoint;
				}
				else
				{
					i = 0;
					initPoint = _segmentInfos[ i ].EndPoint;
					endPoint = _segmentInfos[ i ].StartPoint;
				}
				obesity = _segmentInfos[ i ].Obesity;
				float length = ( endPoint - initPoint ).ToVector3().Length;
				// The step dl is 0.01 along the segment, or half the length for segments shorter
				// than 0.02; a length of 0.005 gives dl 0.0025.
				float dl = length > 0.01f ? 0.01f : length / 2;
				// The distance is the hypotenuse of half the obesity and dl; obesity 0.02 with dl
				// 0.01 gives sqrt(0.0001 + 0.0001) ≈ 0.0141.
				float hookupDistance = MathUtils.Sqrt( obesity * obesity / 4 + dl * dl );
				// The direction is turned from the segment by atan(2·dl/obesity) + π/2. With
				// obesity 0.02 and dl 0.01 that is π/4 + π/2 = 3π/4. With obesity 0 there is no
				// turn, so the point lies dl beyond endPoint along the segment.
				float angle = (float)( Math2D.GetAngleFromXAxis( initPoint, endPoint ) +
									   ( obesity > 0 ? MathUtils.ATan( 2 * dl / obesity ) + MathUtils.HalfPI : 0 ) );
				// The point is computed in local coordinates and then mapped through the placement
				// matrix.
				return _pTransform.Matrix * Math2D.GetRelativePoint( endPoint, hookupDistance, angle );
			}

			return Point3.Invalid;
		}

		/// <summary>
		/// Set visibility of the wire.
		/// </summary>
		/// < param name="index">Index.</param>
		/// < param name="visibility">True if the wire is visible, otherwise false.</param>
		public void SetSegmentVisibility( int index, bool visibility )
		{
			int count = _segmentInfos.Count();
			// An index at or beyond the count changes nothing, but the polygons are still rebuilt
			// and an update is requested.
			if ( index < count )
			{
				_segmentInfos[ index ].VisibleFan = visibility;
			}

			CreatePolygonSegments();
			UpdateSubRenderables();
			_TryUpdate( RenderableUpdateType.Geometry );
		}

		/// <summary>
		/// Gets the wire's segment infos.
		/// </summary>
		/// < returns>The wire's segment infos.</returns>
		public List<WSegmentInfo> GetSegmentInfos()
		{
			List<WSegmentInfo> retVal = new List<WSegmentInfo>();
			foreach ( WSegmentInfo item in _segmentInfos )
			{
				// Entries are passed through Recompute with the placement matrix; UpdateSegments
				// uses the inverse matrix, so the two methods form a round trip.
				retVal.Add( item.Recompute( _pTransform.Matrix ) );
			}
			return retVal;
		}

		/// <summary>
		/// Update the wire's segment infos.
		/// </summary>
		/// < param name="segmentInfo">Segment infos.></param>
		public void UpdateSegments( List<WSegmentInfo> segmentInfo )
		{
			// A list of a different length is ignored entirely, and null entries leave the stored
			// segment unchanged.
			if ( segmentInfo.Count != _segmentInfos.Count ) { return; }
			for ( int i = 0; i < segmentInfo.Count; i++ )
			{
				if ( segmentInfo[ i ] != null )
				{
					_segmentInfos[ i ] = segmentInfo[ i ].Recompute( _pTransform.Matrix.Inverse() );
				}
			}
			CreatePolygonSegments();
			UpdateSubRenderables();
			// Requests a full update rather than geometry only.
			_TryUpdate( RenderableUpdateType.All );
		}

		/// <summary>
		/// Sub wire segments update action.
		/// </summary>
		/// < param name="A">A function to add.</param>
		private void UpdateSubWireSegments( Action<R2DWirePolygonSegment> A )
		{
			// The action reaches polygon segments placed directly under the wire and those nested
			// under a contour; contours and strips also receive the current width and polygons.
			foreach ( IRenderable child in Children )
			{
				R2DWireContour contour = child as R2DWireContour;
				if ( contour != null )
				{
					contour.Width = Width;
					contour.PolygonSegments = _polygonSegments;
					foreach ( IRenderable child2 in contour.Children )
					{
						R2DWirePolygonSegment polygonSegment = child2 as R2DWirePolygonSegment;
						if ( polygonSegment != null )
						{
							A( polygonSegment );
						}
					}
				}
				R2DWirePolygonSegment polygonSegment2 = child as R2DWirePolygonSegment;
				if ( polygonSegment2 != null )
				{
					A( polygonSegment2 );
				}
				R2DWireStrip strip = child as R2DWireStrip;
				if ( strip != null )
				{
					strip.Width = Width;
					strip.PolygonSegments = _polygonSegments;
				}
			}
		}

		/// <summary>
		/// Update all sub renderable.
		/// </summary>
		private void UpdateSubRenderables()
		{
			foreach ( IRenderable child in Children )
			{
				if ( child == null ) { continue; }

				if ( child is R2DWireContour contour )
				{
					contour.RenderPriority = GetRenderablePriorityByType( contour );
					contour.Width = Width;
					contour.PolygonSegments = _polygonSegments;
				}
				else if ( child is R2DWireStrip strip )
				{
					// Strips are refreshed only while CanUpdate is true; otherwise a full update
					// of the wire is requested after the loop.
					if ( CanUpdate )
					{
						strip.RenderPriority = GetRenderablePriorityByType( strip );
						strip.PolygonSegments = _polygonSegments;
						strip.Width = Width;
					}
				}
				else if ( child is R2DWirePolygonSegment polygonSegment )
				{
					polygonSegment.RenderPriority = GetRenderablePriorityByType( polygonSegment );
					polygonSegment.Width = Width;
					polygonSegment.PolygonSegments = _polygonSegments;
				}
				else if ( child is R2DWireEnd wireEnd )
				{
					wireEnd.RenderPriority = GetRenderablePriorityByType( wireEnd );
					// A wire end is as wide as the diameter derived from a valid core size, and
					// falls back to the wire width otherwise.
					wireEnd.Width = _coreSize != null && _coreSize.IsValid ? (float)Wire.ConvertCoreSizeToDiameter(
						_coreSize.NumVal ) : Width;
					// The end data can be null when the matching segment had no stripping length.
					wireEnd.WireEndData = wireEnd.EndType == WireEndType.Start ? _wireStart : _wireEnd;
				}
			}

			if ( !CanUpdate )
			{
				_TryUpdate( RenderableUpdateType.All );
			}
		}

		/// <summary>
		/// Create polygon segments for the wires.
		/// </summary>
		private void CreatePolygonSegments()
		{
			// The list is rebuilt from scratch with one entry per segment info, so its indices
			// line up with _segmentInfos.
			_polygonSegments = new List<WirePolygonSegment>();
			_wireStart = _wireEnd = null;
			foreach ( WSegmentInfo thisSegmentInfo in _segmentInfos )
			{
				int thisIndex = _segmentInfos.IndexOf( thisSegmentInfo );
				WSegmentInfo prevSegmentInfo = thisIndex == 0 ? null : _segmentInfos[ thisIndex - 1 ];
				WSegmentInfo nextSegmentInfo = thisIndex == _segmentInfos.Count() - 1 ? null : _segmentInfos[ thisIndex + 1 ];
				// A hidden segment still adds a placeholder entry to keep that index alignment.
				if ( !thisSegmentInfo.VisibleFan )
				{
					_polygonSegments.Add( new WirePolygonSegment( null, true, false ) );
					continue;
				}
				float fl = ( thisSegmentInfo.EndPoint - thisSegmentInfo.StartPoint ).ToVector3().Length;
				List<Point3> pts = new List<Point3>();
				// A segment is treated as sagging when its Length exceeds the chord by more than
				// 1e-5; otherwise it is drawn straight.
				if ( thisSegmentInfo.Length > ( fl + 1e-05f ) )
				{
					Point3 p0 = Math2D.GetCenterPoint( thisSegmentInfo.StartPoint, thisSegmentInfo.EndPoint );
					// fv is the chord rotated by 90 degrees, with the same length as the chord and
					// its side set by _orient.
					Vector3 fv = new Vector3( ( thisSegmentInfo.StartPoint.Y - thisSegmentInfo.EndPoint.Y ) * _orient,
						( thisSegmentInfo.EndPoint.X - thisSegmentInfo.StartPoint.X ) * _orient, 0 );
					// A length beyond the semicircle length π·fl/2 becomes a loop: two legs of
					// length dl plus a semicircle of radius fl/2. For fl = 10 and Length = 20, dl
					// = (20 − 15.708)/2 ≈ 2.146, and the total is 2·dl + π·5 = 20.
					if ( thisSegmentInfo.Length > ( fl * MathUtils.HalfPI ) )
					{
						float dl = ( thisSegmentInfo.Length - fl * MathUtils.HalfPI ) / 2;
						Point3 p2 = Math2D.GetRelativePoint( thisSegmentInfo.StartPoint, fv.x, fv.y, dl );
						Point3 cp = Math2D.GetRelativePoint( p0, fv.x, fv.y, dl );
						Point3 p4 = Math2D.GetRelativePoint( thisSegmentInfo.EndPoint, fv.x, fv.y, dl );
						Point3 p3 = Math2D.GetRelativePoint( cp, fl / 2, 0 );
						Point3 p5 = Math2D.GetRelativePoint( cp, fl / 2, MathUtils.HalfPI );
						if ( cp.IsValid() )
						{
							float a0, a1;
							if ( _orient > 0 )
							{
								a0 = Math2D.GetAngleFromXAxis( cp, p4 );
								a1 = Math2D.GetAngleFromXAxis( cp, p2 );
							}
							else
							{
								a0 = Math2D.GetAngleFromXAxis( cp, p2 );
								a1 = Math2D.GetAngleFromXAxis( cp, p4 );
							}
							// a1 is raised by a full turn when needed so that a1 > a0.
							if ( a0 > a1 ) { a1 += MathUtils2D.TwoPI; }
							List<Point3> arcPoints = new List<Point3>();
							arcPoints.AddRange(
								Math2D.GenerateArcPoints( cp, Math3D.Distance( cp, p3 ), a0, a1, ArcNumPoints ) );
							// The point order is chosen so the arc follows whichever endpoint lies
							// nearer to its first generated point.
							if ( Math3D.Distance( p2, arcPoints[ 0 ] ) < Math3D.Distance( p4, arcPoints[ 0 ] ) )
							{
								pts.Add( thisSegmentInfo.StartPoint );
								pts.AddRange( arcPoints );
								pts.Add( thisSegmentInfo.EndPoint );
							}
							else
							{
								pts.Add( thisSegmentInfo.EndPoint );
								pts.AddRange( arcPoints );
								pts.Add( thisSegmentInfo.StartPoint );
							}
						}
					}
					else
					{
						// For the first segment with a successor, or the last segment with a
						// predecessor, fv is flipped toward the center of the circle through three
						// neighbouring points. _orient is overwritten as well, which changes the
						// side used by segments processed later.
						if ( prevSegmentInfo == null && nextSegmentInfo != null )
						{
							Point3 c = Math2D.GetCenterFrom3Points( thisSegmentInfo.StartPoint,
								thisSegmentInfo.EndPoint, nextSegmentInfo.StartPoint );
							Vector3 tv = new Vector3( thisSegmentInfo.EndPoint, c );
							if ( tv.DotProduct( fv * -1 ) > tv.DotProduct( fv ) )
							{
								fv = fv * -1;
								_orient = 1;
							}
						}
						else if ( prevSegmentInfo != null && nextSegmentInfo == null )
						{
							Point3 c = Math2D.GetCenterFrom3Points( prevSegmentInfo.StartPoint,
								thisSegmentInfo.StartPoint, thisSegmentInfo.EndPoint );
							Vector3 tv = new Vector3( thisSegmentInfo.StartPoint, c );
							if ( tv.DotProduct( fv * -1 ) > tv.DotProduct( fv ) )
							{
								fv = fv * -1;
								_orient = -1;
							}
						}
						// GetRadius gives the radius of an arc of the segment's length over the
						// chord. The center lies sqrt(r² − (fl/2)²) from the chord midpoint along
						// fv.
						float r = GetRadius( thisSegmentInfo.StartPoint, thisSegmentInfo.EndPoint, thisSegmentInfo.Length );
						Point3 cp = Math2D.GetRelativePoint( p0, fv.x, fv.y,
							MathUtils.Sqrt( r * r - fl * fl / 4 ) );
						float a0 = Math2D.GetAngleFromXAxis( cp, thisSegmentInfo.StartPoint );
						float a1 = Math2D.GetAngleFromXAxis( cp, thisSegmentInfo.EndPoint );
						// Swaps the two angles using sums and differences so that a0 ≤ a1.
						if ( a0 > a1 )
						{
							a0 += a1;
							a1 = a0 - a1;
							a0 = a0 - a1;

						}
						// When the angular gap exceeds π the ends are exchanged; for example a0 =
						// 0.1 and a1 = 5.0 give d = 4.9 > 1.38, so the pair becomes (5.0, 0.1).
						float d = Math.Abs( a1 - a0 );
						if ( d > MathUtils2D.TwoPI - d )
						{
							float a = a0;
							a0 = a1;
							a1 = a;
						}

						pts.AddRange( Math2D.GenerateArcPoints( cp, r, a0, a1, ArcNumPoints ) );
					}
					_polygonSegments.Add( new WirePolygonSegment( pts ) );
				}
				else
				{
					Point3 initPoint = thisSegmentInfo.StartPoint;
					Point3 endPoint = thisSegmentInfo.EndPoint;
					// The drawn start is moved inward along the segment by the stripping length,
					// and the untrimmed points are recorded for the start marker.
					if ( thisSegmentInfo.StartStrippingLength != null )
					{
						Vector3 nv01 = ( Vector3 )( endPoint - initPoint );
						nv01.Normalize();
						initPoint += ( float )thisSegmentInfo.StartStrippingLength * nv01;
						_wireStart = new WireEndData( thisSegmentInfo.StartPoint, thisSegmentInfo.EndPoint,
							thisSegmentInfo.StartStrippingLength, thisSegmentInfo.StartCoatingLength );
					}
					if ( thisSegmentInfo.EndStrippingLength != null )
					{
						Vector3 nv02 = ( Vector3 )( initPoint - endPoint );
						nv02.Normalize();
						endPoint += ( float )thisSegmentInfo.EndStrippingLength * nv02;
						_wireEnd = new WireEndData( thisSegmentInfo.EndPoint, thisSegmentInfo.StartPoint,
							thisSegmentInfo.EndStrippingLength, thisSegmentInfo.EndCoatingLength );
					}
					pts.AddRange( new[] { initPoint, endPoint } );
					// Angles and obesities are keyed by point index, 0 for the start and 1 for the
					// end. Only valid angles and positive obesities are included.
					Dictionary<int, Vector3> angles = new Dictionary<int, Vector3>();
					Dictionary<int, float> obesities = new Dictionary<int, float>();
					if ( thisSegmentInfo.StartPointAngle.IsValid() )
					{ angles.Add( 0, thisSegmentInfo.StartPointAngle ); }
					if ( thisSegmentInfo.EndPointAngle.IsValid() ) { angles.Add( 1, thisSegmentInfo.EndPointAngle ); }
					if ( thisSegmentInfo.StartPointObesity > 0 )
					{ obesities.Add( 0, thisSegmentInfo.StartPointObesity ); }
					if ( thisSegmentInfo.EndPointObesity > 0 )
					{ obesities.Add( 1, thisSegmentInfo.EndPointObesity ); }
					WirePolygonSegment wirePolygonSegment =
					   new WirePolygonSegment( pts, angles, obesities );
					_polygonSegments.Add( wirePolygonSegment );
				}
			}
		}

		/// <summary>
		/// Gets radius between points.
		/// </summary>
		/// <param name="point1">The first point.</param>
		/// < param name="point2">The second point.</param>
		/// < param name="l">Length.</param>
		/// < returns>The float radius.</returns>
		private float GetRadius( Point3 point1, Point3 point2, float l )
		{
			// Solves chord L = r·sin(l/r) for r, where r is twice the radius, by fixed-point
			// iteration from r = L, and stops when a step changes r by at most 1e-5. It returns -1
			// when l/L exceeds π/2. A semicircle (l = π·L/2) gives r = L on the first step, so the
			// radius is L/2.
			float L = ( point2 - point1 ).ToVector3().Length;
			if ( l / L > MathUtils.HalfPI ) { return -1; }
			float r = L;
			float r0;
			do
			{
				r0 = r;
				r = L / MathUtils.Sin( l / r0 );
			}
			while ( Math.Abs( r - r0 ) > 1e-05f );

			return r / 2;
		}

		/// <summary>
		/// Gets renderable priority by type.
		/// </summary>
		/// <param name="renderable">Renderable object.</param>
		public static int GetRenderablePriorityByType( BaseWorkStatic2DRenderable renderable )
		{
			// Contours get 2, strips 1, and every other type 0.
			switch ( renderable )
			{
				case R2DWireContour _:
					return 2;
				case R2DWireStrip _:
					return 1;
			}
			return 0;
		}
	}
}
