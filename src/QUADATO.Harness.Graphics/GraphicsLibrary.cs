namespace QUADATO.Harness.Graphics
{
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Interfaces;
    using QUADATO.Harness.Core;
    using QUADATO.Harness.Core.Graphicals;
    using QUADATO.Harness.Core.Interfaces;
    using QUADATO.Harness.Graphics.GraphicsControls;
    using QUADATO.Harness.Graphics.Renderables;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.Graphics.Renderables.Lib3D;
    using QUADATO.Harness.IO;
    using QUADATO.Harness.MathLib;
    using QUADATO.Harness.MathLib.DataHolders;
    using QUADATO.Harness.MathLib.Geometries;
    using QUADATO.Harness.MathLib.Styling;
    using QUADATO.Harness.MathLib.Utils;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// 3D Graphics library superclass.
    /// </summary>
    /// <remarks>
    /// <p>
    /// It provides a large set of primitive graphic elements, ranging from
    /// two-dimensional to three-dimensional shapes like spheres, together
    /// with graphic attributes.</p>
    /// <p>
    /// Each renderable is assigned a unique numerical key within the
    /// GraphicsLibrary. On the renderable side the memorized value is
    /// referred to as the graphical ID (GS_ID).</p>
    /// </remarks>
    public abstract class GraphicsLibrary
    {
        #region Fields
        /// <summary>
        /// All entities by key.
        /// </summary>
        protected Dictionary<long, IRenderable> _ByKey = new Dictionary<long, IRenderable>(5000);

        /// <summary>
        /// All entities by Renderables.
        /// </summary>
        protected Dictionary<IRenderable, long> _ByIRend = new Dictionary<IRenderable, long>(5000);

        /// <summary>
        /// Gets a value indicating whether all library functions will show the
        /// contents for printing instead of viewing.
        /// </summary>
        public bool Printing;

        /// <summary>
        /// The lazy initialized singleton instance of this class.
        /// </summary>
        private static GraphicsLibrary _instance;

        /// <summary>
        /// Stack of instances saved by <see cref="PushInstance"/>.
        /// </summary>
        private static Stack<GraphicsLibrary> __grStack = new Stack<GraphicsLibrary>();
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsLibrary"/> class.
        /// </summary>
        protected GraphicsLibrary()
        {
        }
        #endregion Constructors

        #region Types
        /// <summary>
        /// Describes a node of the model structure held by the graphics library.
        /// </summary>
        public class StructureInfo
        {
            #region Fields
            /// <summary>
            /// The structure's key.
            /// </summary>
            private long _key;

            /// <summary>
            /// The structure's description.
            /// </summary>
            private string _description;

            /// <summary>
            /// The substructures.
            /// </summary>
            private List<StructureInfo> _children = new List<StructureInfo>();

            /// <summary>
            /// The type of renderable created for this structure.
            /// </summary>
            private System.Type _mappableType;
            #endregion Fields

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="StructureInfo"/> class.
            /// </summary>
            /// <param name="key">Key.</param>
            /// <param name="desc">Description.</param>
            /// <param name="mappableType">Mappable Type.</param>
            public StructureInfo(long key, string desc, System.Type mappableType)
            {
                this._key = key;
                this._description = desc;
                this._mappableType = mappableType;
            }
            #endregion Constructors

            #region Properties

            /// <summary>
            /// Gets the structure's key.
            /// </summary>
            public long Key
            {
                get { return this._key; }
            }

            /// <summary>
            /// Gets a descriptive string of this structure.
            /// </summary>
            public string Description
            {
                get { return this._description; }
            }

            /// <summary>
            /// Gets a collection of substructures of this structure.
            /// </summary>
            public List<StructureInfo> Children
            {
                get { return this._children; }
            }

            /// <summary>
            /// Gets a designation of the structure for the "human".
            /// </summary>
            public string Name
            {
                get
                {
                    string s = GraphicsLibrary.Instance.GetStructureUnicodeOption_Name(this._key);

                    if (string.IsNullOrEmpty(s))
                    {
                        // No unicode data => access user option.
                        s = GraphicsLibrary.Instance.GetStructureUserOption_Name(this._key);
                    }

                    return s;
                }
            }

            /// <summary>
            /// Gets a color for representation of the whole structure.
            /// </summary>
            /// <returns>VT.</returns>
            public FlexColor Color
            {
                get { return GraphicsLibrary.Instance.GetStructureUserOption_NetFaceColor(this._key); }
            }

            /// <summary>
            /// Gets a value indicating whether selection of this structure
            /// level is transferred to the top level. Used for throttling the
            /// selection level to cable or bundle.
            /// </summary>
            /// <returns>VT.</returns>
            public bool TransferSelection
            {
                get { return GraphicsLibrary.Instance.GetStructureUserOption_TransferSelection(this._key); }
            }

            /// <summary>
            /// Gets a value indicating whether the structure node is exported
            /// to the tree instead of its children.
            /// </summary>
            /// <returns>VT.</returns>
            public bool TreeNodeVisible
            {
                get { return GraphicsLibrary.Instance.GetStructureUserOption_TreeNodeVisible(this._key); }
            }

            /// <summary>
            /// Gets a value indicating whether the complete structure node is
            /// NOT registered by the model.
            /// </summary>
            /// <returns>VT.</returns>
            public bool IgnoreNode
            {
                get { return GraphicsLibrary.Instance.GetStructureUserOption_IgnoreNode(this._key); }
            }

            /// <summary>
            /// Gets a value indicating whether this structure has renderables.
            /// </summary>
            public bool HasGeometry
            {
                get { return GraphicsLibrary.Instance.HasGeometry(this._key); }
            }

            /// <summary>
            /// Gets a <see cref="IRenderable"/>.
            /// </summary>
            /// <returns>VT.</returns>
            public IRenderable Renderable
            {
                get
                {
                    if (GraphicsLibrary.Instance.Contains(this._key))
                    {
                        return GraphicsLibrary.Instance[this._key];
                    }

                    return null;
                }
            }
            #endregion Properties

            #region Methods

            /// <summary>
            /// Returns a descriptive string of this structure.
            /// </summary>
            public override string ToString()
            {
                return "<" + this._key + "> : '" + this._description + "'";
            }

            /// <summary>
            /// Creates a <see cref="IRenderable"/>.
            /// </summary>
            /// <remarks>
            /// <para>
            /// Creates an instance of the mappable type if one is given.
            /// Otherwise returns a <see cref="R3DFileEntity"/>.</para>
            /// </remarks>
            /// <returns>VT.</returns>
            public IRenderable CreateRenderable()
            {
                if (this._mappableType != null)
                {
                    return Activator.CreateInstance(this._mappableType, new object[] { this._key }) as IRenderable;
                }

                return new R3DFileEntity(this._key, null);
            }
            #endregion Methods
        }

        /// <summary>
        /// Selectability state of a segment.
        /// </summary>
        public enum SegSelectability
        {
            /// <summary>
            /// Selectability state is inherited.
            /// </summary>
            None,

            /// <summary>
            /// Object can be populated, highlighted and selected.
            /// </summary>
            Selectable,

            /// <summary>
            /// Object cannot be picked.
            /// </summary>
            NonSelectable
        }

        /// <summary>
        /// Polygon orientation.
        /// </summary>
        public enum Handedness
        {
            /// <summary>
            /// Left-handed orientation.
            /// </summary>
            Left,

            /// <summary>
            /// Right-handed orientation.
            /// </summary>
            Right
        }
        #endregion Types

        #region Properties
        /// <summary>
        /// Gets the key registered for the given renderable.
        /// </summary>
        /// <param name="id">The renderable.</param>
        /// <returns>The key.</returns>
        public long this[IRenderable id]
        {
            get { return this._ByIRend[id]; }
        }

        /// <summary>
        /// Gets the renderable registered under the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The renderable.</returns>
        public IRenderable this[long key]
        {
            get { return this._ByKey[key]; }
        }

        /// <summary>
        /// Gets the current graphics library instance, loading it on first use.
        /// </summary>
        public static GraphicsLibrary Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Singleton<GraphicCtrlLoader>.Instance.GetLibrary();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Gets the image library of this graphics library.
        /// </summary>
        public virtual ImageLibrary ImageLibrary
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the library type of this instance.
        /// </summary>
        /// <seealso cref="QUADATO.Harness.Graphics.LibraryType"/>
        public abstract LibraryType LibraryType { get; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Maps a render mode to the graphics types whose color is affected.
        /// </summary>
        /// <param name="mode">The render mode.</param>
        /// <returns>The corresponding graphics types.</returns>
        public static GRAPH_TYPE RenderModeToGraphType(RenderMode mode)
        {
            switch (mode)
            {
                case RenderMode.HiddenLine:
                case RenderMode.HiddenLineFast:
                case RenderMode.Silhouette:
                case RenderMode.Outline:
                    return GRAPH_TYPE.DEFAULT;
                case RenderMode.Shaded:
                case RenderMode.ShadedWithEdges:
                case RenderMode.Transparent:
                case RenderMode.Textured:
                    return GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.PERIMETER | GRAPH_TYPE.INTERIOR;
                case RenderMode.Wireframe:
                    return GRAPH_TYPE.LINE | GRAPH_TYPE.PERIMETER | GRAPH_TYPE.INTERIOR;
                default:
                    return GRAPH_TYPE.DEFAULT;
            }
        }

        /// <summary>
        /// Checks whether a renderable is registered under the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True if the key is registered.</returns>
        public bool Contains(long key)
        {
            return this._ByKey.ContainsKey(key);
        }

        /// <summary>
        /// Registers a renderable under the given key.
        /// </summary>
        /// <param name="id">The renderable.</param>
        /// <param name="k">The key.</param>
        public void _Register(IRenderable id, long k)
        {
            this._ByKey[k] = id;
            this._ByIRend[id] = k;
            id.GS_ID = k;
        }

        /// <summary>
        /// Registers a renderable under a new key.
        /// </summary>
        /// <param name="id">The renderable.</param>
        /// <param name="k">The new key.</param>
        public void _Renumber(IRenderable id, long k)
        {
            this._ByIRend.Remove(id);
            this._ByKey.Remove(id.GS_ID);
            this._Register(id, k);
        }

        /// <summary>
        /// Removes a renderable from the registry and resets its key.
        /// </summary>
        /// <param name="id">The renderable.</param>
        public void _Remove(IRenderable id)
        {
            this._ByIRend.Remove(id);
            this._ByKey.Remove(id.GS_ID);
            id.GS_ID = 0L;
        }

        /// <summary>
        /// Removes a renderable from the registry, keeping its key.
        /// </summary>
        /// <param name="id">The renderable.</param>
        public void _RemoveOnly(IRenderable id)
        {
            this._ByIRend.Remove(id);
            this._ByKey.Remove(id.GS_ID);
        }

        /// <summary>
        /// Clears the registry.
        /// </summary>
        public void _Clear()
        {
            this._ByIRend.Clear();
            this._ByKey.Clear();
        }

        /// <summary>
        /// Resets the current instance, so it is loaded again on next access.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }

        /// <summary>
        /// Saves the current instance and resets it.
        /// </summary>
        public static void PushInstance()
        {
            __grStack.Push(_instance);
            _instance = null;
        }

        /// <summary>
        /// Restores the instance saved last by <see cref="PushInstance"/>.
        /// </summary>
        public static void PopInstance()
        {
            _instance = __grStack.Pop();
        }

        /// <summary>
        /// Draws a control circle.
        /// </summary>
        /// <param name="p1">First point on periphery.</param>
        /// <param name="p2">Second point on periphery.</param>
        /// <param name="p3">Third point on periphery.</param>
        public abstract void InsertCircle(Point3 p1, Point3 p2, Point3 p3);

        /// <summary>
        /// Draws a circle.
        /// </summary>
        /// <param name="p1">Center point.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="normal">Normal vector in n the circle.</param>
        public abstract void InsertCircle(Point3 p1, float radius, Vector3 normal);

        /// <summary>
        /// Draws a circle in XY-plane.
        /// </summary>
        /// <param name="center">Center location.</param>
        /// <param name="radius">Radius.</param>
        public abstract void InsertCircle(Point3 center, float radius);

        /// <summary>
        /// Draws a partial arc in XY-plane.
        /// </summary>
        /// <remarks>Draws the arc (if not closed) via <paramref name="p2"/>
        /// from <paramref name="p1"/> to <paramref name="p3"/>.
        /// Center must be located at a point that has same distance
        /// from <paramref name="p1"/> and <paramref name="p3"/>. The curve is
        /// anti clockwise and touches <paramref name="p1"/> and <paramref name="p3"/>.</remarks>
        /// <param name="p1">Start point.</param>
        /// <param name="p2">An intermediate point.</param>
        /// <param name="p3">End point.</param>
        public abstract void InsertCircularArc(Point3 p1, Point3 p2, Point3 p3);

        /// <summary>
        /// Creates a partial circle in XY-plane.
        /// </summary>
        /// <remarks>Draws the line (if not closed) via <paramref name="p2"/>
        /// from <paramref name="p1"/> to <paramref name="p3"/>.
        /// Center must be located at a point that has same distance
        /// from <paramref name="p1"/> and <paramref name="p3"/>. The curve is
        /// anticlockwise and does NOT touch <paramref name="p1"/> and
        /// <paramref name="p3"/>.</remarks>
        /// <param name="p1">Start point.</param>
        /// <param name="p2">An intermediate point.</param>
        /// <param name="p3">End point.</param>
        public abstract void InsertCircularChord(Point3 p1, Point3 p2, Point3 p3);

        /// <summary>
        /// Creates a Pac-Man formed curve.
        /// </summary>
        /// <remarks>Draws the line (if not closed) via <paramref name="p2"/>
        /// from <paramref name="p1"/> to <paramref name="p3"/> an
        /// additional line from the center to points <paramref name="p1"/>
        /// and <paramref name="p3"/>.
        /// Center must be located at a point that has same distance
        /// from <paramref name="p1"/> and <paramref name="p3"/>. The curve is
        /// anticlockwise is created as wedge that touches all points
        /// <paramref name="p1"/>, <paramref name="p3"/> and the circle's
        /// center.</remarks>
        /// <param name="p1">Start point.</param>
        /// <param name="p2">An intermediate point.</param>
        /// <param name="p3">End point.</param>
        public abstract void InsertCircularWedge(Point3 p1, Point3 p2, Point3 p3);

        /// <summary>
        /// Configures a cutting plane (in world space). Proceeds the cutting
        /// of all subsequent geometry without limits or until configured
        /// otherwise or without notable limits. The cutting plane is defined
        /// through the equation ax + by + cz = d. May be invalid.
        /// </summary>
        /// <param name="a">Cutting plane parameter a.</param>
        /// <param name="b">Cutting plane parameter b.</param>
        /// <param name="c">Cutting plane parameter c.</param>
        /// <param name="d">Cutting plane parameter d.</param>
        public abstract void InsertCuttingPlane(float a, float b, float c, float d);

        /// <summary>
        /// Configures a cutting plane (in world space). Proceeds the cutting
        /// of all subsequent geometry without limits or until configured
        /// otherwise or without notable limits. The cutting plane is determined
        /// through its normal vector form, represented as
        /// <paramref name="plane"/>.Normal * X - <paramref name="plane"/>.Base = D.
        /// </summary>
        /// <param name="plane">Plane to insert.</param>
        public void InsertCuttingPlane(Plane plane)
        {
            this.InsertCuttingPlane(plane.A, plane.B, plane.C, plane.D);
        }

        /// <summary>
        /// Draws a cone between two given points.
        /// </summary>
        /// <param name="center">Origin/center of the cone.</param>
        /// <param name="radius">Radius of the cone.</param>
        /// <param name="height">Distance between the origin and apex.</param>
        public abstract void InsertCone(Point3 center, float radius, float height);

        /// <summary>
        /// Draws a cylinder (without endcaps) between two given points.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <param name="radius">Cylinder outer radius.</param>
        ///
        public void InsertCylinder(Point3 p1, Point3 p2, float radius)
        {
            this.InsertCylinder(p1, p2, radius, CAP_MODE.NONE);
        }

        /// <summary>
        /// Draws a cylinder between two given points.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <param name="radius">Cylinder outer radius.</param>
        /// <param name="cap">Cap end specification.</param>
        public abstract void InsertCylinder(Point3 p1, Point3 p2, float radius, CAP_MODE cap);

        /// <summary>
        /// Inserts an ellipse from the given parameters.
        /// </summary>
        /// <param name="c">The center point of ellipse.</param>
        /// <param name="major">A point which lies on the major axis.</param>
        /// <param name="minor">A point which lies on the minor axis.</param>
        public abstract void InsertEllipse(Point3 c, Point3 major, Point3 minor);

        /// <summary>
        /// Inserts an elliptical arc from the given parameters.
        /// It uses the protected method
        /// See <see cref="GraphicsLibrary.InsertEllipticalArc_inner"/>.
        /// </summary>
        /// <remarks>
        /// No segment is generated if at least one of the parameters is invalid.
        /// No segment is generated if <paramref name="major"/> or
        /// <paramref name="minor"/> are equal with the center point or
        /// with the other axis.
        /// </remarks>
        /// <param name="c">The center point of ellipse.</param>
        /// <param name="major">A point which lies on the major axis.</param>
        /// <param name="minor">A point which lies on the minor axis.</param>
        /// <param name="start">The start angle.</param>
        /// <param name="end">The end angle.</param>
        public void InsertEllipticalArc(Point3 c, Point3 major, Point3 minor, float start, float end)
        {
            // Ignore invalid input parameters.
            if (!c.IsValid() || !major.IsValid() || !minor.IsValid())
            {
                return;
            }

            // Ignore also if at least one of the conditions are true.
            if (Math3D.PointEqual(major, minor) ||
                Math3D.PointEqual(c, major) ||
                Math3D.PointEqual(c, minor))
            {
                return;
            }

            this.InsertEllipticalArc_inner(c, major, minor, start, end);
        }

        /// <summary>
        /// Inserts a whole ellipse (start 0, end 1), see <see cref="InsertEllipticalArc(Point3, Point3, Point3, float, float)"/>.
        /// </summary>
        /// <param name="c">The center point of ellipse.</param>
        /// <param name="major">A point which lies on the major axis.</param>
        /// <param name="minor">A point which lies on the minor axis.</param>
        public void InsertEllipticalArc(Point3 c, Point3 major, Point3 minor)
        {
            this.InsertEllipticalArc(c, major, minor, 0f, 1f);
        }

        /// <summary>
        /// Inserts an elliptical arc from already validated parameters.
        /// </summary>
        /// <param name="c">The center point of ellipse.</param>
        /// <param name="major">A point which lies on the major axis.</param>
        /// <param name="minor">A point which lies on the minor axis.</param>
        /// <param name="start">The start angle.</param>
        /// <param name="end">The end angle.</param>
        protected abstract void InsertEllipticalArc_inner(Point3 c, Point3 major, Point3 minor, float start, float end);

        /// <summary>
        /// Inserts a glyph from the given symbol data.
        /// </summary>
        /// <param name="name">The name of the glyph.</param>
        /// <param name="data">Reference to data holding the glyph/symbol
        /// to interpret.</param>
        public abstract void InsertGlyph(string name, sbyte[] data);

        /// <summary>
        /// Inserts a rectangular grid.
        /// </summary>
        /// <param name="origin">Origin of the grid.</param>
        /// <param name="ref1">Position of the first reference.</param>
        /// <param name="ref2">Position of the second reference.</param>
        /// <param name="count1">Number of points in direction of
        /// <paramref name="ref1"/>.</param>
        /// <param name="count2">Number of points in direction of
        /// <paramref name="ref2"/>.</param>
        public abstract void InsertGridRectangular(
            Point3 origin, Point3 ref1, Point3 ref2, int count1, int count2);

        /// <summary>
        /// Inserts a radial grid.
        /// </summary>
        /// <param name="origin">Origin of the grid.</param>
        /// <param name="ref1">Radius vector.</param>
        /// <param name="ref2">Cut vector.</param>
        /// <param name="count1">Number of points along <paramref name="ref1"/>.</param>
        /// <param name="count2">Number of points along <paramref name="ref2"/>.</param>
        public abstract void InsertGridRadial(
            Point3 origin, Point3 ref1, Point3 ref2, int count1, int count2);

        /// <summary>
        /// Draws an image which pixels are given by its flexcolors.
        /// </summary>
        /// <remarks>
        /// <para>The image is never scaled, but instead the position is
        /// rounded to be aligned to the device pixel grid, if this is done
        /// by the library.</para>
        /// <para>
        /// Uses the current image reference point as defined by
        /// <see cref="GraphicsLibrary.SetTextAlignment(TxtHLocation, TxtVLocation)"/>.</para>
        /// </remarks>
        /// <param name="name">Image key.</param>
        /// <param name="center">Center.</param>
        /// <param name="pixels">Bitmap data.</param>
        public abstract void InsertImage(string name, Point3 center, FlexColor[,] pixels);

        /// <summary>
        /// Draws an image which is read from the specified bitmap file.
        /// </summary>
        /// <remarks>The image is read in a format dependent way as determined
        /// by the appropriate file classes.
        /// The image is never scaled, but instead the position is rounded to
        /// be aligned to the device pixel grid, if this is done by the
        /// library.
        /// Intended to reposition the image, by default, the position given
        /// corresponds to the "upper left position" of the drawn bitmap.
        /// </remarks>
        /// <param name="name">Unique name of the image.</param>
        /// <param name="center">Central location of the image.</param>
        /// <param name="filename">Path to the image to be inserted.</param>
        public abstract void InsertImage(string name, Point3 center, string filename);

        /// <summary>
        /// Draws a label at given position in given color.
        /// </summary>
        /// <param name="text">Text to draw.</param>
        /// <param name="position">Position.</param>
        /// <param name="target">Target which the label should point to.</param>
        /// <param name="font">Font definition.</param>
        /// <param name="textColor">Color of the text.</param>
        /// <param name="backgroundColor">Background color of the label.</param>
        /// <param name="lineColor">Line color of the label.</param>
        /// <param name="drawArrow">Specify whether an arrow from
        /// <paramref name="position"/> to <paramref name="target"/> should be
        /// drawn.</param>
        /// <param name="drawOnTop">Specify whether the label should be drawn
        /// on top of everything.</param>
        public abstract void InsertLabel(
            string text, Point3 position, Point3 target, FlexFont font,
            FlexColor textColor, FlexColor backgroundColor, FlexColor lineColor,
            bool drawArrow, bool drawOnTop);

        /// <summary>
        /// Inserts a measure at given position and pointing from point to
        /// target.
        /// </summary>
        /// <param name="text">Text to show.</param>
        /// <param name="position">Text position.</param>
        /// <param name="target"> Target point.</param>
        /// <param name="font">Font definition.</param>
        /// <param name="textColor">Color of the text.</param>
        /// <param name="backgroundColor">Background color of the label.</param>
        /// <param name="lineColor">Line color of the label.</param>
        /// <param name="drawArrow">Specify whether an arrow from
        /// <paramref name="position"/> to <paramref name="target"/> should be
        /// drawn.</param>
        /// <param name="drawOnTop">Specify whether the label should be drawn
        /// on top of everything.</param>
        public abstract void InsertMeasure(
            string text, Point3 position, Point3 target, FlexFont font,
            FlexColor textColor, FlexColor backgroundColor, FlexColor lineColor,
            bool drawArrow, bool drawOnTop);

        /// <summary>
        /// Draws a line from point a to b.
        /// </summary>
        /// <param name="a">Start of line.</param>
        /// <param name="b">End of line.</param>
        public abstract void InsertLine(Point3 a, Point3 b);

        /// <summary>
        /// Inserts a marker at a given position.
        /// </summary>
        /// <param name="pos">The position to add a marker.</param>
        public abstract void InsertMarker(Point3 pos);

        /// <summary>
        /// Draws a two-dimensional mesh.
        /// </summary>
        /// <remarks>
        /// <para>One should use the
        /// <see cref="InsertMesh(Point3[,])"/> instead if no
        /// texture coordinates are given/needed.</para>
        /// </remarks>
        /// <param name="points">Point set in Model space.</param>
        /// <param name="tcoords">Corresponding texture coordinates. Is of the same
        /// dimension than the vertices.</param>
        public abstract void InsertMesh(Point3[,] points, TCoord[,] tcoords);

        /// <summary>
        /// Insert a NURBS curve with points and weight.
        /// </summary>
        /// <param name="degree">Degree of the NURBS curve.</param>
        /// <param name="points">Control points of the NURBS.</param>
        /// <param name="weights">Weight of the control points.</param>
        /// <param name="knots">Knots of the NURBS.</param>
        /// <param name="start">Start value of the NURBS evaluation domain.</param>
        /// <param name="end">End value of the NURBS evaluation domain.</param>
        public abstract void InsertNurbsCurve(int degree, Point3[] points, float[] weights, float[] knots, double start, double end);

        /// <summary>
        /// Inserts a NURBS surface with control points and weight.
        /// </summary>
        /// <param name="u_degree">U direction degree of the NURBS surface.</param>
        /// <param name="v_degree">V direction degree of the NURBS surface.</param>
        /// <param name="points">Control points of the NURBS.</param>
        /// <param name="weights">Weight of the control points.</param>
        /// <param name="u_knots">U direction knots of the NURBS.</param>
        /// <param name="v_knots">V direction knots of the NURBS.</param>
        public abstract void InsertNurbsSurface(
            int u_degree,
            int v_degree,
            Point3[,] points,
            float[] weights,
            float[] u_knots,
            float[] v_knots);

        /// <summary>
        /// Draws a two-dimensional mesh.
        /// </summary>
        public void InsertMesh(Point3[,] points)
        {
            this.InsertMesh(points, null);
        }

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) with endcap specification along
        /// polyline specified in <paramref name="points"/>.
        /// </summary>
        /// <param name="points">The points composing the polyline.</param>
        /// <param name="radius">Used cylinder radius.</param>
        public void InsertPolycylinder(Point3[] points, float radius)
        {
            this.InsertPolycylinder(points, radius, CAP_MODE.NONE);
        }

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) with endcap specification along
        /// polyline specified in <paramref name="points"/>.
        /// </summary>
        /// <param name="points">The points composing the polyline.</param>
        /// <param name="radius">Used cylinder radius.</param>
        /// <param name="cap">Endcap specification.</param>
        public void InsertPolycylinder(Point3[] points, float radius, CAP_MODE cap)
        {
            this.InsertPolycylinder(points, radius, cap, 1.0f);
        }

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) with endcap specification along
        /// polyline specified in <paramref name="points"/>.
        /// </summary>
        /// <param name="points">The points composing the polyline.</param>
        /// <param name="radius">Used cylinder radius.</param>
        /// <param name="quality">Tesselation quality of the cylinder.</param>
        public void InsertPolycylinder(Point3[] points, float radius, float quality)
        {
            this.InsertPolycylinder(points, radius, CAP_MODE.NONE, quality);
        }

        /// <summary>
        /// Draws a pipe (extruded circle) along polyline specified in
        /// <paramref name="points"/>.
        /// </summary>
        /// <param name="points">Polyline points.</param>
        /// <param name="radii">Radii of the pipe's polyline.</param>
        /// <param name="cap">The mode of the cap of the pipe.</param>
        /// <param name="quality">Tesselation quality of the cylinder.</param>
        public abstract void InsertPolycylinder(Point3[] points, float[] radii, CAP_MODE cap, float quality);

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) along polyline specified in
        /// <paramref name="points"/>.
        /// </summary>
        /// <param name="points">Polyline points.</param>
        /// <param name="radius">Radius of the pipe's polyline.</param>
        /// <param name="cap">The mode of the cap of the pipe.</param>
        /// <param name="quality">Tesselation quality of the cylinder.</param>
        public void InsertPolycylinder(Point3[] points, float radius, CAP_MODE cap, float quality)
        {
            this.InsertPolycylinder(points, new float[] { radius }, cap, quality);
        }

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) along polyline specified in
        /// <paramref name="points"/> as a shell.
        /// <para>
        /// The shell data is created after inserting the geometry data by
        /// <see cref="Tesselate(float)"/>.</para>
        /// </summary>
        /// <param name="points">The points composing the polyline.</param>
        /// <param name="radius">Used cylinder radius.</param>
        /// <param name="cap">The mode of the cap of the pipe.</param>
        /// <param name="quality">Tesselation quality of the cylinder.</param>
        public virtual void InsertPolycylinderAsShell(
            Point3[] points, float radius, CAP_MODE cap, float quality)
        {
            this.InsertPolycylinder(points, radius, cap, quality);

            // Force a tesselation.
            this.Tesselate(quality);
        }

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) along polyline specified in
        /// <paramref name="points"/> without endcaps.
        /// </summary>
        /// <param name="points">The points composing the polyline.</param>
        /// <param name="radius">Used cylinder radius.</param>
        public void InsertPolycylinderAsShell(Point3[] points, float radius)
        {
            this.InsertPolycylinderAsShell(points, radius, CAP_MODE.NONE);
        }

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) along polyline specified in
        /// <paramref name="points"/>.
        /// </summary>
        /// <param name="points">The points composing the polyline.</param>
        /// <param name="radius">Used cylinder radius.</param>
        /// <param name="cap">The mode of the cap of the pipe.</param>
        public void InsertPolycylinderAsShell(Point3[] points, float radius, CAP_MODE cap)
        {
            this.InsertPolycylinderAsShell(points, radius, cap, 1.0f);
        }

        /// <summary>
        /// Draws a pipe (extruded circle having constant diameter
        /// <paramref name="radius"/>) along the polyline specified in
        /// <paramref name="points"/> with the geometric quality of 
        /// <paramref name="quality"/> without endcaps.
        /// </summary>
        /// <param name="points">The points composing the polyline.</param>
        /// <param name="radius">Used cylinder radius.</param>
        /// <param name="quality">Tesselation quality of the cylinder.</param>
        public void InsertPolycylinderAsShell(Point3[] points, float radius, float quality)
        {
            this.InsertPolycylinderAsShell(points, radius, CAP_MODE.NONE, quality);
        }

        /// <summary>
        /// Draws a polygon.
        /// </summary>
        /// <param name="points">The polygon vertices.</param>
        public abstract void InsertPolygon(Point3[] points);

        /// <summary>
        /// Draws a polyline.
        /// </summary>
        /// <param name="points">The polyline vertices.</param>
        public abstract void InsertPolyline(Point3[] points);

        /// <summary>
        /// Inserts a shell/mesh (polyhedron).
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="faces">Faces.</param>
        public void InsertShell(Point3[] points, int[] faces)
        {
            this.InsertShell(0, points, faces, null, null);
        }

        /// <summary>
        /// Inserts a shell/mesh (polyhedron) with normals and texture
        /// coordinates.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="faces">Faces list.</param>
        /// <param name="normals">Normals per face.</param>
        /// <param name="tcoords">Textureposition on faces.</param>
        public void InsertShell(Point3[] points, int[] faces, Vector3[] normals, TCoord[] tcoords)
        {
            this.InsertShell(0, points, faces, normals, tcoords);
        }

        /// <summary>
        /// Draws a shell/mesh (polyhedron) with the element adjacency level
        /// set to <paramref name="level"/>.
        /// </summary>
        /// <remarks>Supported values for <paramref name="level"/> are as
        /// follows:
        /// <table><tr>
        /// <th>Value</th><th>Description</th></tr>
        /// <tr><td>0</td><td>No adjacency available.</td></tr>
        /// <tr><td>1</td><td>Face adjacency available.</td></tr>
        /// <tr><td>2</td><td>Edge adjacency available.</td></tr>
        /// <tr><td>3</td><td>Vertex adjacency available.</td></tr>
        /// </table>
        /// </remarks>
        /// <param name="level">Adjacency level.</param>
        /// <param name="points">Vertices.</param>
        /// <param name="faces">Faces list.</param>
        /// <param name="normals">Normals per face if <paramref name="level"/>
        /// is 0. 
        /// <para>Normals per vertex if <paramref name="level"/> is greater zero.</para>
        /// </param>
        /// <param name="tcoords">Texture position on faces.</param>
        public abstract void InsertShell(int level, Point3[] points, int[] faces, Vector3[] normals, TCoord[] tcoords);

        /// <summary>
        /// Inserts a sphere at a given position with a given radius.
        /// </summary>
        /// <param name="center">Position of the sphere.</param>
        /// <param name="radius">Radius of the sphere.</param>
        public abstract void InsertSphere(Point3 center, float radius);

        /// <summary>
        /// Draws a number of text labels at given positions in given color
        /// and rotation.
        /// Each position has an associated text.
        /// </summary>
        /// <remarks>
        /// <para>If there are more positions than texts, the last text is taken
        /// as reference for the remaining positions.</para>
        /// <para>If there are more texts than positions, the excess texts are
        /// omitted.</para>
        /// </remarks>
        /// <param name="poss">Positions of the text labels.</param>
        /// <param name="texts">Text to draw.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="zoomable">Indicates whether the text is zoomable.</param>
        /// <param name="transformable">Indicates whether the text is transformable.</param>
        public abstract void InsertText(
            IEnumerable<Point3> poss, IEnumerable<string> texts, FlexFont font,
            bool zoomable, bool transformable);

        /// <summary>
        /// Draws a number of text labels at given positions in given color
        /// and rotation.
        /// Each position has an associated text.
        /// </summary>
        /// <param name="poss">Positions of the text labels.</param>
        /// <param name="texts">Text to draw.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="spacing">The text spacing specification.</param>
        /// <param name="zoomable">Indicates whether the text is zoomable.</param>
        /// <param name="transformable">Indicates whether the text is transformable.</param>
        public abstract void InsertText(
            IEnumerable<Point3> poss, IEnumerable<string> texts, FlexFont font,
            FlexSpacing spacing, bool zoomable, bool transformable);

        /// <summary>
        /// Draws a number of text labels at given positions in given color
        /// and rotation.<br />
        /// Each position has an associated text.
        /// </summary>
        public abstract void InsertAdjustedText(
            IEnumerable<Point3> poss, IEnumerable<string> texts,
            FlexFont font, float rot, TxtHLocation hlocation,
            TxtVLocation vlocation, bool zoomable, bool transformable);

        /// <summary>
        /// Draws a number of text labels at given positions in given color
        /// and rotation.<br />
        /// Each position has an associated text.
        /// </summary>
        public abstract void InsertAdjustedText(
            IEnumerable<Point3> poss, IEnumerable<string> texts,
            FlexFont font, FlexSpacing spacing, float rot, TxtHLocation hlocation,
            TxtVLocation vlocation, bool zoomable, bool transformable);

        /// <summary>
        /// Draws a single text label at given position in given color
        /// with default spacing.
        /// See also <see cref="GraphicsLibrary.InsertText(IEnumerable{Point3}, IEnumerable{string}, FlexFont, FlexSpacing, bool, bool)"/>.
        /// </summary>
        /// <param name="pos">Position of the text label.</param>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="zoomable">Indicates whether the text is zoomable.</param>
        /// <param name="transformable">Indicates whether the text is transformable.</param>
        public void InsertText(Point3 pos, string text, FlexFont font, bool zoomable, bool transformable)
        {
            this.InsertText(pos, text, font, FlexSpacing.Default, zoomable, transformable);
        }

        /// <summary>
        /// Draws a single text label at given position in given color.
        /// See also <see cref="GraphicsLibrary.InsertText(IEnumerable{Point3}, IEnumerable{string}, FlexFont, FlexSpacing, bool, bool)"/>.
        /// </summary>
        /// <param name="pos">Position of the text label.</param>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="spacing">The text spacing in model space.</param>
        /// <param name="zoomable">Indicates whether the text is zoomable.</param>
        /// <param name="transformable">Indicates whether the text is transformable.</param>
        public void InsertText(Point3 pos, string text, FlexFont font, FlexSpacing spacing, bool zoomable, bool transformable)
        {
            this.InsertText(new Point3[] { pos }, new string[] { text }, font, spacing, zoomable, transformable);
        }

        /// <summary>
        /// Draws a single text label at given position, optionally centred horizontally
        /// over the position and with a fixed (not zoomable) size.
        /// </summary>
        /// <param name="pos">Position of the text label.</param>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">Font to use.</param>
        /// <param name="zoomable">Indicates whether the text is zoomable.</param>
        /// <param name="transformable">Indicates whether the text is transformable.</param>
        /// <param name="requestCenterText">Centres the text horizontally over the position (the position is at its bottom).</param>
        /// <param name="textFixSize">Keeps the size of the text on the screen (the text is not zoomable).</param>
        public void InsertText(Point3 pos, string text, FlexFont font, bool zoomable = true, bool transformable = true, bool requestCenterText = false, bool textFixSize = false)
        {
            bool zoom = zoomable && !textFixSize;
            if (requestCenterText)
                this.InsertAdjustedText(new Point3[] { pos }, new string[] { text }, font, 0f, TxtHLocation.Center, TxtVLocation.Bottom, zoom, transformable);
            else
                this.InsertText(pos, text, font, zoom, transformable);
        }

        /// <summary>
        /// Sets the font for subsequent text drawings.
        /// </summary>
        /// <param name="font">Font to use.</param>
        /// <param name="spacing">The text spacing.</param>
        /// <param name="zoomable">Indicates whether the text is zoomable.</param>
        /// <param name="tranformable">Indicates whether the text is transformable.</param>
        public virtual void SetFont(FlexFont font, FlexSpacing spacing, bool zoomable, bool tranformable)
        {
        }

        /// <summary>
        /// Sets a zoomable and transformable font for subsequent text drawings.
        /// </summary>
        /// <param name="font">Font to use.</param>
        /// <param name="spacing">The text spacing.</param>
        public void SetFont(FlexFont font, FlexSpacing spacing)
        {
            this.SetFont(font, spacing, true, true);
        }

        /// <summary>
        /// Inserts a texture from a given image.
        /// </summary>
        /// <param name="imageName">The sought image name.</param>
        /// <returns>A color representing the texture.</returns>
        public abstract FlexColor InsertTexture(string imageName);

        /// <summary>
        /// Inserts a texture given by its properties.
        /// </summary>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        /// <param name="data">Data..</param>
        /// <returns>A color representing the texture.</returns>
        public abstract FlexColor InsertTexture(int width, int height, byte[] data);

        /// <summary>
        /// Opens a new segment.
        /// </summary>
        /// <param name="sg">Corresponding renderable.</param>
        public abstract void OpenSegment(IRenderable sg);

        /// <summary>
        /// Closes a segment.
        /// </summary>
        public abstract void CloseSegment();

        /// <summary>
        /// Copies a geometry.
        /// </summary>
        /// <param name="old">Key of old segment.</param>
        /// <param name="novy">Ref to the new geometry.</param>
        public abstract void CopySegment(long old, IRenderable novy);

        /// <summary>
        /// Sets selectability state for the given <see cref="IRenderable"/>.
        /// </summary>
        /// <param name="sg">The renderable to set the state for.</param>
        /// <param name="Selectable">Whether the renderable should be
        /// selectable.</param>
        public abstract SegSelectability SetNativeSelection(IRenderable sg, SegSelectability Selectable);

        /// <summary>
        /// Sets the renderable selectable or non selectable.
        /// </summary>
        /// <param name="sg">The renderable to set the state for.</param>
        /// <param name="Selectable">Whether the renderable should be
        /// selectable.</param>
        /// <returns>True if the resulting state is selectable.</returns>
        public virtual bool SetNativeSelection(IRenderable sg, bool Selectable)
        {
            SegSelectability state = Selectable ? SegSelectability.Selectable : SegSelectability.NonSelectable;
            return this.SetNativeSelection(sg, state) == SegSelectability.Selectable;
        }

        /// <summary>
        /// Since this Method is using the segment-key in the <i>what</i> renderable to
        /// identify the geometry to move, both <i>ParentNew</i> and <i>what</i> must be moved to
        /// the new parent prior to a call of this method.
        /// </summary>
        /// <param name="ParentNew">The new parent, which must be inserted prior.</param>
        /// <param name="what">The segment to move, that must have the new parent assigned prior.</param>
        public abstract void MoveRenderableByKey(IRenderable ParentNew, IRenderable what);

        /// <summary>
        /// Delete a piece of geometry attached to a renderable.
        /// </summary>
        /// <param name="id">the renderable that is containing the geometry.</param>
        /// <param name="openseg">If set to <c>true</c>, the containing segment is opened.</param>
        public abstract void DeleteGeometry(IRenderable id, bool openseg);

        /// <summary>
        /// Deletes any kind of Renderables with the corresponding type.
        /// </summary>
        /// <param name="id">The offending Renderable.</param>
        /// <param name="type">The Type of the affected Renderables.</param>
        public abstract void DeleteGeometryByType(IRenderable id, System.Type type);

        /// <summary>
        /// Fully delete a renderable: removing graphics attached to it and
        /// remove the renderable from the graphics system.
        /// </summary>
        /// <param name="id">The renderable to delete.</param>
        public abstract void Delete(IRenderable id);

        /// <summary>
        /// Deletes all children of a renderable from subtree.
        /// </summary>
        /// <param name="id">The parent renderable.</param>
        public abstract void DeleteChildren(IRenderable id);

        /// <summary>
        /// Checks whether a renderable contains no geometry.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <returns>True if it is empty.</returns>
        public virtual bool IsEmpty(IRenderable br)
        {
            return false;
        }

        /// <summary>
        /// Deletes the shells of a renderable.
        /// </summary>
        /// <param name="id">The renderable.</param>
        public virtual void DeleteShells(IRenderable id)
        {
        }

        /// <summary>
        /// Gets the image data of a renderable.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <returns>The image data.</returns>
        public virtual byte[] GetImageData(IRenderable br)
        {
            return null;
        }

        /// <summary>
        /// Sets the image data of a renderable.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <param name="name">The image name.</param>
        /// <param name="data">The image data.</param>
        public virtual void SetImageData(IRenderable br, string name, byte[] data)
        {
        }

        /// <summary>
        /// Gets the image width of a renderable.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <returns>The width.</returns>
        public virtual int GetImageWidth(IRenderable br)
        {
            return 0;
        }

        /// <summary>
        /// Gets the image height of a renderable.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <returns>The height.</returns>
        public virtual int GetImageHeight(IRenderable br)
        {
            return 0;
        }

        /// <summary>
        /// Returns the color for the given type.
        /// </summary>
        /// <param name="type">Graphics type.</param>
        /// <returns>Color for the given type.</returns>
        public abstract FlexColor GetColor(GRAPH_TYPE type);

        /// <summary>
        /// Sets the color for a given type in the default segment tree.
        /// </summary>
        /// <param name="type">Graphics type.</param>
        /// <param name="c">Color.</param>
        public abstract void SetColor(GRAPH_TYPE type, FlexColor c);

        /// <summary>
        /// Sets the color for a given type in the default segment tree.
        /// </summary>
        /// <param name="type">Graphics type.</param>
        /// <param name="c">Color.</param>
        /// <param name="preserveOtherTypes">Whether colors of other types are kept.</param>
        public virtual void SetColor(GRAPH_TYPE type, FlexColor c, bool preserveOtherTypes)
        {
            this.SetColor(type, c);
        }

        /// <summary>
        /// Sets the visibility of the given type in the default segment tree.
        /// </summary>
        /// <param name="type">Graphics type.</param>
        /// <param name="visible">Visibility.</param>
        public abstract void SetVisibility(GRAPH_TYPE type, bool visible);

        /// <summary>
        /// Sets the line width for all subsequent line drawings (but not
        /// points).
        /// </summary>
        /// <param name="width">Line width.</param>
        /// <param name="zoomable">Toggle if w should be zoomable.</param>
        public abstract void SetLineWidth(float width, bool zoomable);

        /// <summary>
        /// Sets a non zoomable line width for all subsequent line drawings.
        /// </summary>
        /// <param name="width">Line width.</param>
        public void SetLineWidth(float width)
        {
            this.SetLineWidth(width, false);
        }

        /// <summary>
        /// Sets the line width in pixels.
        /// </summary>
        /// <param name="widthPx">Line width in pixels.</param>
        public virtual void SetLineWidthPx(int widthPx)
        {
        }

        /// <summary>
        /// Sets the color of the given faces.
        /// </summary>
        /// <param name="faceIndices">Face indices.</param>
        /// <param name="color">Color.</param>
        public virtual void SetFacesColor(int[] faceIndices, FlexColor color)
        {
        }

        /// <summary>
        /// Sets the color of a vertex.
        /// </summary>
        /// <param name="index">Vertex index.</param>
        /// <param name="color">Color.</param>
        public virtual void SetVertexColor(int index, FlexColor color)
        {
        }

        /// <summary>
        /// Sets the color of a face.
        /// </summary>
        /// <param name="index">Face index.</param>
        /// <param name="color">Color.</param>
        public virtual void SetFaceColor(int index, FlexColor color)
        {
        }

        /// <summary>
        /// Sets line pattern for all subsequent line drawings.
        /// </summary>
        /// <param name="pattern">Line pattern.</param>
        /// <param name="startCap">Cap at the start of the line.</param>
        /// <param name="endCap">Cap at the end of the line.</param>
        public abstract void SetLinePattern(LPattern pattern, LCap startCap, LCap endCap);

        /// <summary>
        /// Sets line pattern for all subsequent line drawings, without caps.
        /// </summary>
        /// <param name="pattern">Line pattern.</param>
        public void SetLinePattern(LPattern pattern)
        {
            this.SetLinePattern(pattern, LCap.None, LCap.None);
        }

        /// <summary>
        /// Sets edge width for all subsequent triangle drawings.
        /// </summary>
        /// <remarks>
        /// On some implementations triangle edges are not drawn.
        /// </remarks>
        /// <param name="width">Line width.</param>
        public abstract void SetEdgeWidth(float width);

        /// <summary>
        /// Sets edge pattern for all subsequent triangle drawing.<br />
        /// On some implementations triangle edges are not drawn.
        /// </summary>
        /// <param name="pattern">Line pattern.</param>
        public abstract void SetEdgePattern(EPattern pattern);

        /// <summary>
        /// Sets the face pattern for all subsequent triangle drawing.<br />
        /// On some implementations this may be not respected.
        /// </summary>
        /// <param name="pattern">Face pattern.</param>
        public abstract void SetFacePattern(FPattern pattern);

        /// <summary>
        /// Sets the face style.
        /// </summary>
        /// <param name="pattern">Face pattern.</param>
        /// <param name="backgroundColor">Background color for the pattern.</param>
        /// <param name="patternColor">Foreground color for the pattern.</param>
        public abstract void SetFaceStyle(FPattern pattern, FlexColor backgroundColor, FlexColor patternColor);

        /// <summary>
        /// Determines the size of a given text in a given renderable.
        /// </summary>
        /// <param name="br">The renderable to query the font size for.</param>
        /// <param name="text">The text to query the size for.</param>
        /// <returns>A vector containing width, height and spacing of the text
        /// to draw.</returns>
        public abstract Vector3 GetTextSize(IRenderable br, string text);

        /// <summary>
        /// Determines the size of a given text in a given renderable. Note,
        /// text spacing and font are ignored in this version.
        /// </summary>
        /// <param name="br">The renderable to query the font size for.</param>
        /// <param name="text">The text to query the size for.</param>
        /// <param name="spacing">The text spacing.</param>
        /// <param name="tFont">The text font.</param>
        /// <returns>A vector containing width, height and spacing of the text
        /// to draw.</returns>
        public virtual Vector3 GetTextSize(IRenderable br, string text, float spacing, Font tFont)
        {
            return this.GetTextSize(br, text);
        }

        /// <summary>
        /// Moves the text of a renderable by a relative vector.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <param name="rel">The relative movement.</param>
        public virtual void MoveText(IRenderable br, Vector3 rel)
        {
        }

        /// <summary>
        /// Defines the current text alignment relative to the point given
        /// with the <see cref="InsertText(Point3, string, FlexFont, bool, bool)"/> method.
        /// </summary>
        /// <param name="hLocation">Setting for horizontal text alignment.</param>
        /// <param name="vLocation">Setting for vertical text alignment.</param>
        public abstract void SetTextAlignment(TxtHLocation hLocation, TxtVLocation vLocation);

        /// <summary>
        /// Defines the current text alignment relative to the point given
        /// with the <see cref="InsertText(Point3, string, FlexFont, bool, bool)"/> method.
        /// </summary>
        /// <param name="hLocation">Setting for horizontal text alignment.</param>
        /// <param name="vLocation">Setting for vertical text alignment.</param>
        /// <param name="tAlignment">Setting for Multiline alignment.</param>
        public abstract void SetTextAlignment(TxtHLocation hLocation, TxtVLocation vLocation, TxtAlignment tAlignment);

        /// <summary>
        /// Sets the text path direction in a given renderable.
        /// </summary>
        /// <param name="br">Renderable to set path to.</param>
        /// <param name="dir">The new direction of the font path.</param>
        public abstract void SetTextPath(IRenderable br, Vector3 dir);

        /// <summary>
        /// Sets the angle of a text in a given renderable.
        /// </summary>
        /// <param name="br">Renderable to set path to.</param>
        /// <param name="angle">The new angle of the font path.</param>
        public abstract void SetTextRotation(IRenderable br, float angle);

        /// <summary>
        /// Sets the marker size (as relative coordinate in window space).
        /// </summary>
        /// <param name="size">New marker size.</param>
        public abstract void SetMarkerSize(float size);

        /// <summary>
        /// Sets a custom marker symbol for all points.
        /// </summary>
        /// <param name="MarkerSymbol">new marker symbol.</param>
        public abstract void SetMarkerSymbol(MSymbol MarkerSymbol);

        /// <summary>
        /// Sets hidden surface removal algorithm.
        /// </summary>
        /// <param name="br">The renderable to set it to.</param>
        /// <param name="algorithm">Hidden surface removal algorithm to use.</param>
        public abstract void SetHSRA(IRenderable br, HSRA algorithm);

        /// <summary>
        /// Sets backplane culling state for all the next graphical elements.
        /// </summary>
        /// <param name="value">Value for backplane culling state.</param>
        public abstract void SetBackplaneCulling(bool value);

        /// <summary>
        /// Sets occlusion culling state for all the next graphical elements.
        /// </summary>
        /// <param name="value">Value for occlusion culling state.</param>
        public abstract void SetOcclusionCulling(bool value);

        /// <summary>
        /// Gets depth priority of graphical elements which are inserted next.
        /// </summary>
        /// <returns>The current graphic priority.</returns>
        public abstract int GetPriority();

        /// <summary>
        /// Sets depth priority of graphical elements which are inserted next.
        /// </summary>
        /// <param name="priority">New graphic priority.</param>
        public abstract void SetPriority(int priority);

        /// <summary>
        /// Gets the clipping region.
        /// </summary>
        /// <returns>The clip region - World.</returns>
        public abstract Point3[] GetClipRegion();

        /// <summary>
        /// Sets or reset the clip region.
        /// </summary>
        /// <remarks>
        /// The clip is in world space. Or no clip when setting to empty.
        /// Points should be coplanar or at least planar in XY-plane and
        /// arranged counter-clockwise as the region to keep "inside" is the
        /// left of the vector pi-p(i-1) in window space.
        /// </remarks>
        /// <param name="points">The new clipregion - world.</param>
        public abstract void SetClipRegion(Point3[] points);

        /// <summary>
        /// Gets the extent of a renderable.
        /// </summary>
        /// <param name="ir">Renderable to get extent for.</param>
        /// <returns>The bounding box.</returns>
        public abstract Box GetBoundingBox(IRenderable ir);

        /// <summary>
        /// Gets the local extent of a renderable.
        /// </summary>
        /// <param name="ir">Renderable to get extent for.</param>
        /// <returns>The bounding box.</returns>
        public abstract Box GetBoundingBoxLocal(IRenderable ir);

        /// <summary>
        /// Gets the extent of a renderable.
        /// </summary>
        /// <param name="ir">Renderable to get extent for.</param>
        /// <returns>The bounding sphere.</returns>
        public abstract Sphere GetBoundingSphere(IRenderable ir);

        /// <summary>
        /// Gets the extent of a renderable.
        /// </summary>
        /// <param name="ir">Renderable to get extent for.</param>
        /// <returns>The bounding sphere.</returns>
        public abstract Sphere GetBoundingSphereLocal(IRenderable ir);

        /// <summary>
        /// Sets a flag whether a renderable whould be non scalable. So its
        /// visibility may be invariant under scaling (zooming).
        /// </summary>
        /// <param name="ir">The renderable to set the flag to.</param>
        /// <param name="enable">The new flag.</param>
        public abstract void SetNonScalable(IRenderable ir, bool enable);

        /// <summary>
        /// Makes a renderable non scalable.
        /// </summary>
        /// <param name="ir">The renderable to be changed.</param>
        public abstract void MakeNonScalable(IRenderable ir);

        /// <summary>
        /// Gets a bunch of vertices belonging to a shell.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <param name="index">First index.</param>
        /// <param name="count">Count of vertices. -1 for all.</param>
        /// <returns>An array that contains the vertices.</returns>
        public abstract Point3[] GetShellPoints(IRenderable br, int index, int count);

        /// <summary>
        /// Gets all vertices belonging to a shell.
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <returns>An array that contains the vertices.</returns>
        public Point3[] GetShellPoints(IRenderable br)
        {
            return this.GetShellPoints(br, 0, -1);
        }

        /// <summary>
        /// Gets all vertices belonging to an instance (including 1 level of
        /// shells).
        /// </summary>
        /// <param name="br">The renderable.</param>
        /// <returns>An array that contains the vertices.</returns>
        public abstract Point3[] GetVerticesOfIncludedSegments(IRenderable br);

        /// <summary>
        /// Gets the faces of a part of a shell from a begin index with a
        /// defined length.
        /// </summary>
        /// <param name="br">the renderable.</param>
        /// <param name="index">Begin index.</param>
        /// <param name="count">Length of the returned shell faces. -1 for
        /// unlimited.</param>
        /// <returns>The requested part of the faces.</returns>
        public abstract int[] GetShellFaces(IRenderable br, int index, int count);

        /// <summary>
        /// Gets all faces of a shell.
        /// </summary>
        /// <param name="br">the renderable.</param>
        /// <returns>The faces.</returns>
        public int[] GetShellFaces(IRenderable br)
        {
            return this.GetShellFaces(br, 0, -1);
        }

        /// <summary>
        /// Gets the normals belonging to a given part of a given shell.
        /// </summary>
        /// <param name="br">The renderable to query from.</param>
        /// <param name="index">Starting index.</param>
        /// <param name="count">How many normals are requested.</param>
        /// <returns>The requested normals.</returns>
        public abstract Vector3[] GetShellNormals(IRenderable br, int index, int count);

        /// <summary>
        /// Gets all normals of a shell.
        /// </summary>
        /// <param name="br">The renderable to query from.</param>
        /// <returns>The normals.</returns>
        public Vector3[] GetShellNormals(IRenderable br)
        {
            return this.GetShellNormals(br, 0, -1);
        }

        /// <summary>
        /// Gets the texture coordinates belonging to a given part of a given shell.
        /// </summary>
        /// <param name="br">The renderable to query from.</param>
        /// <param name="index">Starting index.</param>
        /// <param name="count">How many texture coordinates are requested.</param>
        /// <returns>The requested texture coordinates.</returns>
        public abstract TCoord[] GetShellTexCoords(IRenderable br, int index, int count);

        /// <summary>
        /// Gets all texture coordinates of a shell.
        /// </summary>
        /// <param name="br">The renderable to query from.</param>
        /// <returns>The texture coordinates.</returns>
        public TCoord[] GetShellTexCoords(IRenderable br)
        {
            return this.GetShellTexCoords(br, 0, -1);
        }

        /// <summary>
        /// Serializes the given renderable and its children completely to the given stream.
        /// Note, each graphical library has his own serializing properties. Different
        /// libraries may not be able to exchange data.
        /// </summary>
        /// <param name="ir">Renderable to serialize.</param>
        /// <param name="s">Target stream.</param>
        public abstract void Serialize(IRenderable ir, Stream s);

        /// <summary>
        /// Deserializes the complete data from the given stream to the given renderable.
        /// Note, each graphical library has his own serializing properties. Different
        /// libraries may not be able to exchange data.
        /// </summary>
        /// <param name="ir">Renderable to serialize.</param>
        /// <param name="s">Source stream.</param>
        public abstract void Deserialize(IRenderable ir, Stream s);

        /// <summary>
        /// Starts buffered serialization of a whole renderable.
        /// This will serialize the renderable into the buffer.
        /// To explicitly copy the buffer, use <see cref="Serialize(IRenderable, byte[])"/>.
        /// </summary>
        /// <param name="ir">The renderable to start serializing.</param>
        /// <returns>The length of the buffered data or 0 on failure.</returns>
        public abstract int BeginSerialize(IRenderable ir);

        /// <summary>
        /// Copies data from the serializing-buffer into the given bytearray.
        /// Call <see cref="BeginSerialize(IRenderable)"/> prior to this.
        /// </summary>
        /// <param name="ir">The renderable that whose serialized data should be copied to the buffer.</param>
        /// <param name="bytes">The target buffer.</param>
        /// <returns>The number of copied bytes.</returns>
        public abstract int Serialize(IRenderable ir, byte[] bytes);

        /// <summary>
        /// Ends serialization of the buffer.
        /// </summary>
        /// <param name="ir">The renderable to end buffered serializing.</param>
        public abstract void EndSerialize(IRenderable ir);

        /// <summary>
        /// Starts buffered deserialization of a whole renderable.
        /// This will deserialize from the given buffer into the specified renderable
        /// upon call of EndDeserialize.
        /// To explicitly copy the buffer, use <see cref="Deserialize(IRenderable, byte[], int)"/>.
        /// </summary>
        /// <param name="ir">The renderable to start buffered deserializing.</param>
        /// <param name="size">The size of the buffer to use for deserialization.</param>
        /// <returns>True, if deserialization can start properly.</returns>
        /// <seealso cref="BeginSerialize(IRenderable)"/>
        public abstract bool BeginDeserialize(IRenderable ir, int size);

        /// <summary>
        /// Copies data from the given bytearray into the serializing-buffer.
        /// Call <see cref="BeginDeserialize(IRenderable, int)"/> prior to this.
        /// </summary>
        /// <param name="ir">The renderable that whose serialized data should be copied to the buffer.</param>
        /// <param name="bytes">The source buffer.</param>
        /// <param name="count">The amount of bytes to be copied from the source buffer to the own target buffer.</param>
        public abstract void Deserialize(IRenderable ir, byte[] bytes, int count);

        /// <summary>
        /// Ends deserialization of the whole buffer.
        /// </summary>
        /// <param name="ir">The renderable to end buffered deserializing.</param>
        public abstract void EndDeserialize(IRenderable ir);

        /// <summary>
        /// Gets the displayed matrix of a renderable. The displayed matrix in a renderable.
        /// Thus, it contains a transposed matrix of the internal default data
        /// representation of its current matrix, specified in row-major order.
        /// </summary>
        /// <param name="ir">The renderable to query.</param>
        /// <returns>The matrix.</returns>
        public abstract Matrix4 GetMatrix(IRenderable ir);

        /// <summary>
        /// Gets the displayed net matrix of a renderable.
        /// </summary>
        /// <param name="ir">The renderable to query.</param>
        /// <returns>The matrix.</returns>
        public abstract Matrix4 GetNetMatrix(IRenderable ir);

        /// <summary>
        /// Sets the displayed matrix of a renderable. The displayed matrix in a renderable.
        /// Thus, it contains a transposed matrix of the internal default data
        /// representation of its current matrix, specified in row-major order.
        /// </summary>
        /// <param name="ir">The renderable to set to.</param>
        /// <param name="m">The matrix to set.</param>
        public abstract void SetMatrix(IRenderable ir, Matrix4 m);

        /// <summary>
        /// Transforms the matrix (add to existing) of a renderable.
        /// </summary>
        /// <param name="ir">The renderable.</param>
        /// <param name="m">The combined matrix to add.</param>
        public abstract void TransformMatrix(IRenderable ir, Matrix4 m);

        /// <summary>
        /// Transforms the geometry of a renderable. Instead of transforming the 
        /// matrix, the geometry is directly changed.
        /// This interface takes transposed data.
        /// </summary>
        /// <param name="ir">The renderable to be transformed.</param>
        /// <param name="m">The transformation to apply.</param>
        public abstract void TransformGeometry(IRenderable ir, Matrix4 m);

        /// <summary>
        /// Transforms the texture of a renderable.
        /// </summary>
        /// <param name="ir">The renderable that contains the texture.</param>
        /// <param name="m">The transformation that is applied.</param>
        public abstract void TransformTexture(IRenderable ir, Matrix4 m);

        /// <summary>
        /// Transforms a plane through a given matrix.
        /// </summary>
        /// <param name="plane">Plane to transform.</param>
        /// <param name="m">Transformation to apply.</param>
        /// <returns>Transformed plane supplied with vector inverse transpose matrix m.</returns>
        public abstract Plane TransformPlane(Plane plane, Matrix4 m);

        /// <summary>
        /// Transforms a window point into model space of the renderable given.
        /// </summary>
        /// <remarks>
        /// Uses parallel projection and takes only x and y into account.
        /// z is fixed to 0.
        /// </remarks>
        /// <param name="ir">The renderable that is used for net matrix calculation.</param>
        /// <param name="point">The point to transform.</param>
        /// <returns>The point that is located at the same position in model space of the given renderable.</returns>
        public abstract Point3 PixelToWorld(IRenderable ir, Point3 point);

        /// <summary>
        /// Transforms a window point into model space of the renderable given.
        /// </summary>
        /// <remarks>
        /// Uses perspective projection and defines a cutting plane where intersection
        /// results will be calculated. The cutting plane is given in model space
        /// of the renderable given.
        /// </remarks>
        /// <param name="ir">The renderable that is used for net matrix calculation.</param>
        /// <param name="point">The point to transform.</param>
        /// <param name="clipPlane">The plane whereon the result will be calculated.</param>
        /// <returns>The point that is located at the same position in model space of the given renderable.</returns>
        public abstract Point3 PixelToWorld(IRenderable ir, Point3 point, Plane clipPlane);

        /// <summary>
        /// Transforms a window point into world space of the renderable given.
        /// </summary>
        /// <remarks>
        /// Uses perspective projection and a ray for calculation.
        /// </remarks>
        /// <param name="ir">The renderable that is used for net matrix calculation.</param>
        /// <param name="point">The point to transform.</param>
        /// <param name="clipRay">The ray to use for calculation.</param>
        /// <returns>The point that is located at the same position in model space of the given renderable.</returns>
        public abstract Point3 PixelToWorld(IRenderable ir, Point3 point, Ray clipRay);

        /// <summary>
        /// Calculates a point (given by x,y,z) in Window space into pixel-space (dependent from the specific library).
        /// </summary>
        /// <param name="ir">Renderable to get size parameters from.</param>
        /// <param name="point">Point in windowspace.</param>
        /// <returns>Point in pixelspace.</returns>
        public abstract Point3 WindowToPixel(IRenderable ir, Point3 point);

        /// <summary>
        /// Calculates a point (given by x,y) in Window space into world-space.
        /// Z values are unchanged.
        /// </summary>
        /// <param name="ir">Renderable to get size parameters from.</param>
        /// <param name="point">Point in Windowspace.</param>
        /// <returns>Point in Worldspace.</returns>
        public abstract Point3 WindowToWorld(IRenderable ir, Point3 point);

        /// <summary>
        /// Calculates a point (given by x,y,z) Worldspace to Pixelspace.
        /// </summary>
        /// <param name="ir">Renderable to get size parameters from.</param>
        /// <param name="point">Point in Worldspace.</param>
        /// <returns>Point in Pixelspace.</returns>
        public abstract Point3 WorldToPixel(IRenderable ir, Point3 point);

        /// <summary>
        /// Calculates a point (given by x,y,z) Worldspace to Windowspace.
        /// </summary>
        /// <param name="ir">Renderable to get size parameters from.</param>
        /// <param name="point">Point in Worldspace.</param>
        /// <returns>Point in Windowspace.</returns>
        public abstract Point3 WorldToWindow(IRenderable ir, Point3 point);

        /// <summary>
        /// Gets model structure defined for the given renderable.
        /// </summary>
        /// <param name="ir">Renderable to get structure for.</param>
        /// <returns>The Structure.</returns>
        public abstract StructureInfo GetStructure(IRenderable ir);

        /// <summary>
        /// Generates the triangle indices (connection data) from a given points/faces set.
        /// </summary>
        /// <param name="points">Pointset that was already prepared for shells.</param>
        /// <param name="faces">The input faces to be triangulated.</param>
        /// <returns>An array of triangle indices, three per triangle.</returns>
        public abstract int[] Triangulate(Point3[] points, int[] faces);

        /// <summary>
        /// Generates shell data for a given renderable if it was not already tesselated.
        /// </summary>
        /// <param name="br">The geometric renderable to generate shell data for.</param>
        /// <param name="remove">A flag that indicates if all non shell data (lines etc.) should be removed too.
        /// True means that non-shell data should be deleted, false means that non-shell data stays.</param>
        public abstract void Tesselate(IRenderable br, bool remove);

        /// <summary>
        /// Sets all geometric renderables with no explicit tesselation to
        /// use the given tesselation quality for shells.
        /// </summary>
        /// <param name="quality">The quality parameter (0.0-1.0) to use for tesselation.</param>
        public abstract void Tesselate(float quality);

        /// <summary>
        /// Generates level of detail for a given instance (does not work for shells).
        /// </summary>
        /// <param name="ir">the geometric renderable to generate lod for.</param>
        /// <param name="numOfLODLevels">Number of lod levels to create.</param>
        /// <param name="reductionRatio">The reduction ratio by which every new lod level shall be reduced.</param>
        public abstract void GenerateLOD(IRenderable ir, int numOfLODLevels, float reductionRatio);

        /// <summary>
        /// Turns the flag, if matrix transformations should be applied.
        /// In other words, it determines, if the matrix of an instance affects
        /// shells/pipes.
        /// </summary>
        /// <param name="br">Renderable to set.</param>
        /// <param name="enable">Flag.</param>
        public virtual void SetStaticModel(IRenderable br, bool enable)
        {
        }

        /// <summary>
        /// Sets the polygon handedness of a given renderable.
        /// </summary>
        /// <param name="br">The renderable to set handedness to.</param>
        /// <param name="handedness">The polygon handedness.</param>
        public virtual void SetPolygonHandedness(IRenderable br, Handedness handedness)
        {
        }

        /// <summary>
        /// Saves a serial version of the given Renderable into a byte array.
        /// </summary>
        /// <param name="ir">The renderable to save.</param>
        /// <returns>The byte array containing the renderable's serial data.</returns>
        public byte[] Serialize(IRenderable ir)
        {
            MemoryStream ms = new MemoryStream();
            this.Serialize(ir, ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Restores a serial Renderable from a byte array.
        /// </summary>
        /// <param name="ir">The renderable to write into.</param>
        /// <param name="bytes">The byte array containing the serial representation of the renderable.</param>
        public void Deserialize(IRenderable ir, byte[] bytes)
        {
            this.Deserialize(ir, new MemoryStream(bytes));
        }

        /// <summary>
        /// Creates a translation matrix from a vector.
        /// </summary>
        /// <param name="t">Translation vector along each axis.</param>
        /// <returns>The created matrix.</returns>
        public virtual Matrix4 GetTranslationMatrix(Vector3 t)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Creates a rotation matrix from the given angles of each euler axis,
        /// relative to origin.
        /// </summary>
        /// <param name="r">Angles of each euler axis. In degree.</param>
        /// <returns>The rotation matrix.</returns>
        public virtual Matrix4 GetRotationMatrix(Vector3 r)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Creates a rotation matrix from the given angles of each euler axis.
        /// </summary>
        /// <param name="r">Angles of each euler axis. In degree.</param>
        /// <param name="c">Center of rotation.</param>
        /// <returns>The rotation matrix.</returns>
        public virtual Matrix4 GetRotationMatrix(Vector3 r, Point3 c)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Creates a rotation matrix from a source and destination vector.
        /// </summary>
        /// <param name="v1">Source vector.</param>
        /// <param name="v2">Target vector.</param>
        /// <returns>The matrix to rotate v1 to v2.</returns>
        public virtual Matrix4 GetRotationMatrix(Vector3 v1, Vector3 v2)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Creates a matrix from an angle and an axis around which to
        /// rotate.
        /// </summary>
        /// <param name="angle">Angle of rotation in radians.</param>
        /// <param name="axis">Axis of rotation.</param>
        public virtual Matrix4 GetRotationMatrix(float angle, Vector3 axis)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Creates a matrix for scaling the values with a given scale vector.
        /// </summary>
        /// <param name="s">Scale vector along each axis.</param>
        /// <returns>The calculated matrix.</returns>
        public virtual Matrix4 GetScaleMatrix(Vector3 s)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Gets determinant of a matrix.
        /// </summary>
        /// <param name="m">A matrix (4x4).</param>
        /// <returns>The appropriate determinant.</returns>
        public virtual double GetMatrixDeterminant(Matrix4 m)
        {
            return double.NaN;
        }

        /// <summary>
        /// Gets the adjoint matrix.
        /// </summary>
        /// <param name="m">The matrix.</param>
        /// <returns>The determined adjoint.</returns>
        public virtual Matrix4 GetMatrixAdjoint(Matrix4 m)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Gets the inverse of a given matrix.
        /// </summary>
        /// <param name="m">the matrix.</param>
        /// <returns>The determined inverse matrix.</returns>
        public virtual Matrix4 GetMatrixInverse(Matrix4 m)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Multiplies two given matrices.
        /// </summary>
        /// <param name="m1">First matrix (4x4).</param>
        /// <param name="m2">Second matrix (4x4).</param>
        /// <returns>The multiplication result.</returns>
        public virtual Matrix4 MultiplyMatrices(Matrix4 m1, Matrix4 m2)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Converts a quaternion toa matrix.
        /// </summary>
        /// <param name="q">Input quaternion.</param>
        /// <returns>Created matrix.</returns>
        public virtual Matrix4 QuaternionToMatrix(Quaternion q)
        {
            return Matrix4.Invalid;
        }

        /// <summary>
        /// Converts a matrix to a quaternion.
        /// </summary>
        /// <param name="m">Input matrix.</param>
        /// <returns>Created Quaternion.</returns>
        public virtual Quaternion MatrixToQuaternion(Matrix4 m)
        {
            return Quaternion.Invalid;
        }

        /// <summary>
        /// Transforms a window point into viewpoint space of the renderable given.
        /// </summary>
        /// <param name="ir">The renderable that is used for the view matrix stack (use VIEW type!).</param>
        /// <param name="point">The point to transform.</param>
        /// <returns>The point that is located at the same position in viewpoint space.</returns>
        public virtual Point3 WindowToViewpoint(IRenderable ir, Point3 point)
        {
            return Point3.Invalid;
        }

        /// <summary>
        /// Calculates a point (given by x,y,z) Worldspace to Viewpointspace.
        /// </summary>
        /// <param name="ir">The viewpoint renderable.</param>
        /// <param name="point">Point in Worldspace.</param>
        /// <returns>Point in Viewpointspace.</returns>
        public virtual Point3 WorldToViewpoint(IRenderable ir, Point3 point)
        {
            return Point3.Invalid;
        }

        /// <summary>
        /// Fits the contents of a renderable to match with the
        /// current structure for an already registered renderable.
        /// </summary>
        /// <param name="ir">The renderable.</param>
        public void FitModelToStructure(IRenderable ir)
        {
            this.FitModelToStructure(ir, (List<R3DPinBase>)null);
        }

        /// <summary>
        /// Fits the contents of a renderable to match with the
        /// current structure for an already registered renderable.
        /// </summary>
        /// <param name="ir">The renderable.</param>
        /// <param name="pinlist">List of <see cref="Graphics.Renderables.Lib3D.R3DPinBase">R3DPinBase</see> pins in the
        /// structure.</param>
        public void FitModelToStructure(IRenderable ir, List<R3DPinBase> pinlist)
        {
            StructureInfo si = this.GetStructure(ir);
            this.FitModelToStructure(ir, si, pinlist);
        }

        /// <summary>
        /// Registers the children of a renderable whose identifiers match
        /// the descriptions of the given structure's children, recursively.
        /// </summary>
        /// <param name="ir">The renderable.</param>
        /// <param name="sss">The structure to match.</param>
        /// <param name="pinlist">Collects the pins found; may be null.</param>
        protected void FitModelToStructure(IRenderable ir, StructureInfo sss, List<R3DPinBase> pinlist)
        {
            foreach (IRenderable rend in ((IParentOf<IRenderable>)ir).Children)
            {
                if (rend is R3DPinBase && pinlist != null)
                {
                    pinlist.Add((R3DPinBase)rend);
                }

                foreach (StructureInfo child in sss.Children)
                {
                    if (((IIDentifiable)rend).ID == child.Description)
                    {
                        this._Register(rend, child.Key);
                        this.FitModelToStructure(rend, child, pinlist);
                    }
                }
            }
        }

        /// <summary>
        /// Tesselates a renderable, if it was not done explicitly before.
        /// </summary>
        /// <param name="br">Renderable to tesselate.</param>
        public void Tesselate(IRenderable br)
        {
            this.Tesselate(br, true);
        }

        /// <summary>
        /// Displays (or hides) vertex normals. If <paramref name="length"/>
        /// equals 0, no shell normals will be displayed.
        /// </summary>
        /// <param name="length">The common length of the graphics elements that
        /// represent shell normals.</param>
        public virtual void ShowNormals(float length)
        {
        }

        /// <summary>
        /// Gets the custom (unicode) name from the graphics library for a structure.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>The name of the structure parameterized with key.</returns>
        protected virtual string GetStructureUnicodeOption_Name(long key)
        {
            return null;
        }

        /// <summary>
        /// Gets the custom name from the user option for a structure.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>The name of the structure, parameterized with key.</returns>
        protected abstract string GetStructureUserOption_Name(long key);

        /// <summary>
        /// Gets a value indicating whether "selection of the children" is transferred
        /// "to the parent".
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>The state of selection transference.</returns>
        protected abstract bool GetStructureUserOption_TransferSelection(long key);

        /// <summary>
        /// Gets a value indicating whether structure will be exported to the
        /// tree or not.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>The export state in the tree.</returns>
        protected abstract bool GetStructureUserOption_TreeNodeVisible(long key);

        /// <summary>
        /// Gets a value indicating whether the structure is completely ignored by the tree export procedure.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>The ignore state in the tree.</returns>
        protected abstract bool GetStructureUserOption_IgnoreNode(long key);

        /// <summary>
        /// Gets a representation color for representing the structure.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>The representation.</returns>
        protected abstract FlexColor GetStructureUserOption_NetFaceColor(long key);

        /// <summary>
        /// Checks if there is geometry for this structure or if it is empty.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>True when there is geometry.</returns>
        protected virtual bool HasGeometry(long key)
        {
            return false;
        }
        #endregion Methods
    }
}
