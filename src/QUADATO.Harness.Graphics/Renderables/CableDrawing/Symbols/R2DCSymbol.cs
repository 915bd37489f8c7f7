/*
 * Picks connection ("hook up") points on a cable diagram symbol built from child renderables.
 * CreateKeyPoints gathers key points from direct children, from imported vector sub-symbol
 * entities and from grouped children, and keeps only the extreme points of the non-group set.
 * GetOptimalHookUpPoint rebuilds that list and returns its highest point. GetHookUpDefaultPosition
 * instead measures every non-text descendant from the bounding box minimum and returns the
 * farthest point. Per-shape GetMaxForRend overloads supply that point, and each maps shape
 * coordinates through this symbol's Transform matrix before measuring.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using GUI = System.Drawing;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.Symbols
{
    /// <summary>
    /// Registered for persistence under the "r2dcsymbol" tag.
    /// </summary>
    [SerializedClass( "r2dcsymbol" )]
    public class R2DCSymbol : BaseTransform2DFixedGripRenderable
    {
        #region Constructors

        /// <summary>
        /// Adds every graph type to the inherited content flags and turns on child z-ordering.
        /// </summary>
        public R2DCSymbol()
        {
           _ContentType |= GRAPH_TYPE.ALL;
            _childrenZOrder = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Built fresh on every read from direct children that expose KeyPoints; grandchildren are
        /// not visited.
        /// </summary>
        public Point3List HookUpKeyPoints
        {
            get
            {
                Point3List keyPoints = new Point3List();

                foreach( IRenderable child in Children )
                {
                    if( child is BaseTransformRenderable_NI child_NI )
                    {
                        keyPoints.AddRange( child_NI.KeyPoints );
                    }
                }
                // The collected points are mapped through the symbol's Position matrix, so results
                // are in the parent's space.
                return Position.Matrix * keyPoints;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the optimal hook up point for the current cable diagram symbol.
        /// </summary>
        /// <param name="option">The origin of the search.</param>
        /// <returns>A <see cref="Point3"/> of the hook up point.</returns>
        public Point3 GetOptimalHookUpPoint( HookUpOption option )
        {
            // Always rebuilds _KeyPoints first, so the result follows the current children.
            CreateKeyPoints();

            if( _KeyPoints != null && _KeyPoints.Count > 0 )
            {
                // Starts below any real Y so the first key point always replaces it.
                Point3 maximumYPoint = new Point3( 0, float.MinValue, 0 );

                foreach( Point3 pt in _KeyPoints )
                {
                    // Strict comparison keeps the first of several points sharing the highest Y.
                    if( pt.Y > maximumYPoint.Y )
                    {
                        maximumYPoint = pt;
                    }
                }

                return maximumYPoint;
            }

            // Used only when no key points were found; the maximum corner of a valid box is the
            // fallback.
            MathLib.Geometries.Box bbox = BoundingBox;

            if( bbox.IsValid() )
            {
                return bbox.max;
            }

            // Reached when there are no key points and no valid bounding box.
            return Point3.Invalid;
        }

        public virtual Point3 GetHookUpDefaultPosition()
        {
            // Descendants at every depth are considered, with text elements removed.
            var baseChildren = ((IParentOf<IRenderable>)this).ChildrenFlat().WhereNotIsType( typeof( R2DText ) ).ToList();
            var curveChildren = baseChildren.WhereNot( child => (child is R2DCircle ||
                                                                child is R2DEllipse ||
                                                                child is R2DEllipticalArc ||
                                                                child is R2DCircularArc) ).ToList();

            var specialChildren = baseChildren.Except( curveChildren ).ToList();

            // With nothing to measure, the symbol's translation is returned.
            if ( baseChildren.Count == 0 )
                return Translation.ToPoint3();

            var bbox = BoundingBox;

            if ( ! bbox.IsValid() )
                return Translation.ToPoint3();

            // All distances are measured from the bounding box minimum corner.
            Point3 delta = bbox.min;

            Point3 max = delta;
            // If no candidate is farther than zero from the corner, the corner itself is returned.
            float maxLengthSquared = 0;

            // Example: corner (0,0) and a line from (1,1) to (3,4) give squared lengths 2 and 25,
            // so (3,4) becomes the candidate; a later child wins only if strictly farther.
            foreach ( IRenderable child in baseChildren )
            {
                Point3 point = GetMaxForRenderable( child, delta );

                float pointLengthSquared = new Vector2( delta, point ).LengthSquared;

                if ( pointLengthSquared > maxLengthSquared )
                {
                    max = point;
                    maxLengthSquared = pointLengthSquared;
                }
            }

            return max;
        }

        /// <summary>
        /// Creates the key points by searching all transformed renderables for a set of points.
        /// </summary>
        protected override void CreateKeyPoints()
        {
            List<BaseEntity> ents = new List<BaseEntity>();
            Point3List groupPoints = new Point3List();
            Point3List otherPoints = new Point3List();


            // Key point queries on non-group children take mouse event arguments, so a neutral
            // event with no buttons at position 0,0 is supplied.
            FMouseEventArgs fea = new FMouseEventArgs( new System.Windows.Forms.MouseEventArgs( System.Windows.Forms.MouseButtons.None, 0, 0, 0, 0 ), null );

            foreach( IRenderable child in Children )
            {
                // A group's own points are not queried; its direct non-include children are asked
                // instead.
                if( child is R2DGroup childGroup )
                {
                    // Group points skip the extreme filtering below and are appended unfiltered.
                    groupPoints.AddRange( childGroup.Children.OfType<BaseRenderable_NI>().SelectMany( rend => rend.GetKeyPointsPositions( null ) ) );
                }
                else
                {
                    otherPoints.AddRange( child.GetKeyPointsPositions( fea ) );

                    // Entities of imported vector sub-symbols, in either of two forms, are
                    // collected so their geometry adds key points.
                    foreach( IImportedVectorSubSymbol2D subSymbol in child.Children.OfType<IImportedVectorSubSymbol2D>() )
                    {
                        ents.AddRange( subSymbol.SubEntities );
                    }

                    foreach( ImportedVectorSubSymbolGraphics subSymbol in child.Children.OfType<ImportedVectorSubSymbolGraphics>() )
                    {
                        ents.AddRange( subSymbol.SubEntities );
                    }
                }
            }

            foreach( var ent in ents )
            {
                // Each entity's key points are mapped through its parent's transform matrix so
                // they share the child's space.
                otherPoints.AddRange( ent.CreateKeyPoints().Select( pt => ent.Parent.Transform.Matrix * pt ) );
            }

            // Only the extreme points of the non-group set are kept; group points follow them in
            // the list.
            _KeyPoints = new Point3List( BaseTransform2DVHSyncRenderable.FindExtremeKeyPoints( otherPoints ) );
            _KeyPoints.AddRange( groupPoints );
        }

        protected virtual Point3 GetMaxForRenderable( IRenderable child, Point3 refPoint )
        {
            // Chooses the distance rule by concrete shape type; polygons go straight to the point
            // list search.
            switch( child )
            {
                case R2DCircularArc circularArc:
                    return GetMaxForRend( circularArc, refPoint );
                case R2DCircle circle:
                    return GetMaxForRend( circle, refPoint );
                case R2DEllipse ellipse:
                    return GetMaxForRend( ellipse, refPoint );
                case R2DEllipticalArc ellipticalArc:
                    return GetMaxForRend( ellipticalArc, refPoint );
                case R2DLine line:
                    return GetMaxForRend( line, refPoint );
                case R2DPolyline polyline:
                    return GetMaxForRend( polyline, refPoint );
                case R2DSpline spline:
                    return GetMaxForRend( spline, refPoint );
                case R2DRectangle rectangle:
                    return GetMaxForRend( rectangle, refPoint );
                case R2DPolygon polygon:
                    return GetMaxPoint( polygon.Points, refPoint );
                default:
                    // Other renderables contribute the maximum corner of their own bounding box.
                    return child.BoundingBox.max;
            };
        }

        /// <summary>
        /// Ignores refPoint and returns the point at 45 degrees on the circle: radius 2 around a
        /// transformed center (5,5) gives about (6.414,6.414).
        /// </summary>
        protected virtual Point3 GetMaxForRend(R2DCircle circle, Point3 refPoint)
        {
            Point3 origin = Transform.Matrix * circle.Center;

            float radius = circle.Radius;

            Vector2 direction = Vector2.UnitX;
            direction = radius * direction.GetRotated( (float)Math.PI / 4 );

            return origin + direction.ToVector3();
        }

        protected virtual Point3 GetMaxForRend(R2DEllipse ellipse, Point3 refPoint)
        {
            // Returns the ellipse's Major point in transformed space, without comparing to
            // refPoint.
            return Transform.Matrix * ellipse.Major;
        }

        protected virtual Point3 GetMaxForRend(R2DEllipticalArc ellipticalArc, Point3 refPoint)
        {
            Matrix4 matr = Transform.Matrix;
            // Keeps whichever of the Major and Minor points lies farther from refPoint; on a tie
            // the Minor point is returned.
            return new Vector2(refPoint, matr * ellipticalArc.Major).LengthSquared > new Vector2( refPoint, matr * ellipticalArc.Minor ).LengthSquared ?
                                                                                matr * ellipticalArc.Major : matr * ellipticalArc.Minor;
        }

        protected virtual Point3 GetMaxForRend(R2DLine line, Point3 refPoint)
        {
            Matrix4 matr = Transform.Matrix;
            // Returns the farther endpoint; equal distances return the end point.
            return new Vector2( refPoint, matr * line.StartPoint ).LengthSquared > new Vector2( refPoint, matr * line.EndPoint ).LengthSquared ?
                                                                               matr * line.StartPoint : matr * line.EndPoint;
        }

        protected virtual Point3 GetMaxForRend(R2DPolyline polyline, Point3 refPoint)
        {
            return GetMaxPoint( polyline.Points, refPoint );
        }

        protected virtual Point3 GetMaxForRend(R2DSpline spline, Point3 refPoint)
        {
            return GetMaxPoint( spline.Points, refPoint );
        }

        /// <summary>
        /// The four apex corners are passed as an ordinary point list.
        /// </summary>
        protected virtual Point3 GetMaxForRend(R2DRectangle rectangle, Point3 refPoint)
        {
            List<Point3> points = new List<Point3>();

            points.Add( rectangle.ApexPoint1 );
            points.Add( rectangle.ApexPoint2 );
            points.Add( rectangle.ApexPoint3 );
            points.Add( rectangle.ApexPoint4 );

            return GetMaxPoint( points, refPoint );
        }

        /// <summary>
        /// Compares start, end and middle points; ties favor the start, then the end, with the
        /// middle point returned last.
        /// </summary>
        protected virtual Point3 GetMaxForRend(R2DCircularArc circularArc, Point3 refPoint)
        {
            Matrix4 matrix4 = Transform.Matrix;
            float lengthStart = new Vector2( refPoint, matrix4 * circularArc.StartPoint ).LengthSquared;
            float lengthEnd = new Vector2( refPoint, matrix4 * circularArc.EndPoint ).LengthSquared;
            float lengthMid = new Vector2( refPoint, matrix4 * circularArc.MiddlePoint ).LengthSquared;

            return lengthStart >= lengthEnd && lengthStart >= lengthMid ? matrix4 * circularArc.StartPoint :
                                                          lengthEnd >= lengthStart && lengthEnd >= lengthMid ? matrix4 * circularArc.EndPoint :
                                                          matrix4 * circularArc.MiddlePoint;
        }

        /// <summary>
        /// Shared farthest-point search for lists; an empty list yields Point3.Invalid.
        /// </summary>
        protected virtual Point3 GetMaxPoint(List<Point3> points, Point3 refPoint)
        {
            if ( !(points.Count > 0) )
                return Point3.Invalid;

            // Points are stored in shape coordinates and mapped into the symbol's space before
            // measuring.
            Matrix4Transform matrix4Transform = Transform;
            var matrix4 = matrix4Transform.Matrix;

            List<Point3> matrixPoints = new List<Point3>();
            foreach ( Point3 point in points )
            {
                matrixPoints.Add( matrix4 * point );
            }

            var maxLengthSquared = 0f;
            var maxPoint = points[0];

            // Strict comparison keeps the first of equally far points.
            foreach ( Point3 point in matrixPoints )
            {
                var pointLengthSquared = new Vector2( refPoint, point ).LengthSquared;
                if ( pointLengthSquared > maxLengthSquared )
                {
                    maxLengthSquared = pointLengthSquared;
                    maxPoint = point;
                }
            }

            return maxPoint;
        }

        #endregion
    }
}
