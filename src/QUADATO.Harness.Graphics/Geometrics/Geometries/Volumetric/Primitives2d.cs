using System;
using System.Collections.Generic;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.MathLib.Geometries;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    /// <summary>
    /// Base for a text label pointing at a 3D target, with line and edge widths kept in screen
    /// pixels.
    /// </summary>
    public abstract class AnnotationGeometryBase : Geometry, ITextGeometry, IWindowFixedLineGeometry, IWindowFixedEdgeGeometry
    {
        public AnnotationGeometryBase() : base() { }
        /// <summary>
        /// The parameterless constructor leaves the text null, the target at its default value and
        /// both widths at zero.
        /// </summary>
        public AnnotationGeometryBase(string text, Point3 target) : base(true)
        {
            _text = text;
            _target = target;
        }

        /// <summary>
        /// Arbitrary text but not very long...
        /// </summary>
        [Serialized("text")]
        protected string _text;
        /// <summary>
        /// Pointed coordinate
        /// </summary>
        [Serialized("target")]
        protected Point3 _target;
        /// <summary>
        /// The line weight in pixel units on the screen
        /// </summary>
        [Serialized("lw")]
        protected int _lineWidthPx;
        /// <summary>
        /// The edge weight in pixel units on the screen
        /// </summary>
        [Serialized("ew")]
        protected int _edgeWidthPx;

        /// <summary>
        /// Setters always raise a change notification, even when the new value equals the old one.
        /// </summary>
        public string Text { get => _text; set { _text = value; RaisePropertyChanged("text"); } }
        public Point3 Target { get => _target; set { _target = value; RaisePropertyChanged("target"); } }

        /// <summary>
        /// Widths are stored as given; zero or negative values are not rejected. Listeners see the
        /// names "linewidth" and "edgewidth", not the serialized keys "lw" and "ew".
        /// </summary>
        public int LineWidth { get => _lineWidthPx; set { _lineWidthPx = value; RaisePropertyChanged("linewidth"); } }
        public int EdgeWidth { get => _edgeWidthPx; set { _edgeWidthPx = value; RaisePropertyChanged("edgewidth"); } }
    }

    [Serializable]
    [SerializedClass("g_annotation")]
    public class AnnotationGeometry : AnnotationGeometryBase, IWindowFixedTextGeometry, ITextGeometry
    {
        public AnnotationGeometry()
        {
        }
    }

    [Serializable]
    [SerializedClass("g_wnd_annotation")]
    public class WindowAnnotationGeometry : AnnotationGeometryBase, IZoomableTextGeometry, ITextGeometry
    {
        public Box BoundingBox { get; set; }

        public WindowAnnotationGeometry()
        {

        }
    }

    #region Arc-Slice

    /// <summary>
    /// A circular arc
    /// </summary>
    [Serializable]
    public abstract class Arc3DBaseGeometry : Geometry
    {

        /// <summary>
        /// Wedge ending angle
        /// </summary>
        [Serialized("end")]
        protected float _wEnd;

        /// <summary>
        /// Wedge radius
        /// </summary>
        [Serialized("rad")]
        protected float _wRad;


        /// <summary>
        /// Create a new instance of the arc geometry
        /// </summary>
        public Arc3DBaseGeometry() : base() { }

        /// <summary>
        /// Argument order is radius first, then angle. Only the end angle is stored here.
        /// </summary>
        public Arc3DBaseGeometry(float radius, float angle) : base(true) { _wEnd = angle; _wRad = radius; }

        /// <summary>
        /// Gets or sets the ending (right-most) angle of the circular arc
        /// </summary>
        public float EndAngle { get { return _wEnd; } set { _wEnd = value; RaisePropertyChanged("endAngle"); } }

        /// <summary>
        /// Gets or sets the radius for the circular arc
        /// </summary>
        public float Radius { get { return _wRad; } set { _wRad = value; RaisePropertyChanged("radius"); } }
    }

    [Serializable]
    [SerializedClass("g_arc")]
    public class Arc3DGeometry : Arc3DBaseGeometry, IWindowFixedLineGeometry
    {
        /// <summary>
        /// Gets or sets the line weight for the circular arc, in screen pixels
        /// </summary>
        [Serialized("lw")]
        protected int _weightPx;

        /// <summary>
        /// Create a new instance of the arc geometry
        /// </summary>
        public Arc3DGeometry() : base() { }

        /// <summary>
        /// Argument order is radius, wedge angle, line weight in screen pixels.
        /// </summary>
        public Arc3DGeometry(float radius, float wedgeAng, int lineWeight) : base(radius, wedgeAng) { _weightPx = lineWeight; }

        /// <summary>
        /// This raises "lineWeight", not the "linewidth" name used by the annotation classes, so
        /// listeners must match this spelling.
        /// </summary>
        public int LineWidth { get { return _weightPx; } set { _weightPx = value; RaisePropertyChanged("lineWeight"); } }
    }

    [Serializable]
    [SerializedClass("g_circWdg")]
    public class CircularWedgeGeometry : Arc3DBaseGeometry
    {
        public CircularWedgeGeometry() : base() { }
        public CircularWedgeGeometry(float radius, float wedgeAng) : base(radius, wedgeAng) { }
    }
    #endregion

    #region BREP
    /// <summary>
    /// BREP Geometrics
    /// </summary>
    [SerializedClass("g_brep")]
    public class BREPGeometry : SharedGeometryBase
    {
        /// <summary>
        /// Gets or sets the data type
        /// </summary>
        [Serialized("type")]
        public BREPGeometryType Type;
        
        /// <summary>
        /// Gets or sets the export list index
        /// </summary>
        internal int ExportListIndex;

        /// <summary>
        /// Internal constructor for serialization purposes
        /// </summary>
        internal BREPGeometry() : base() { }

        /// <summary>
        /// Public stream fields. The dispose overrides below close them and set them back to null.
        /// </summary>
        public System.IO.BinaryReader DataR;
        public System.IO.BinaryWriter DataW;

        public BREPGeometry(bool importer) : base(true, importer) { }

        public override void DisposeReaders()
        {
            // Setting the field to null after disposing makes repeated calls harmless and stops a
            // disposed reader from being used again.
            if (DataR != null) { DataR.Dispose(); } DataR = null;
        }
        public override void DisposeWriters()
        {
            if (DataW != null) { DataW.Dispose(); } DataW = null;
        }

        /// <summary>
        /// Always yields exactly one pair. Either member may be null if it was never set or was
        /// already disposed.
        /// </summary>
        protected override IEnumerable<Tuple<System.IO.BinaryReader, System.IO.BinaryWriter>> GetBRTuple()
        {
            yield return new Tuple<System.IO.BinaryReader, System.IO.BinaryWriter>(DataR, DataW);
        }
    }
    #endregion
    #region File Referencer Types

    /// <summary>
    /// Serializable handle to a shared BREP geometry. The private constructor is used only to
    /// restore it from storage.
    /// </summary>
    [SerializedClass("g_brepr")]
    public class BREPGeometryReference : GeometryReference<BREPGeometry>
    {
        /// <summary>
        /// To support serialization
        /// </summary>
        private BREPGeometryReference() : base()
        {
        }

        /// <summary>
        /// Creates a reference to the shared BREP geometry
        /// </summary>
        /// <param name="reference">The shared BREP geometry</param>
        public BREPGeometryReference(BREPGeometry reference) : base(reference)
        {
        }
    }

    [Serializable]
    [SerializedClass("g_dummy")]
    public class DummyGeometry : AnnotationGeometryBase
    {
        /// <summary>
        /// Create a new instance of the dummy geometry
        /// </summary>
        public DummyGeometry()
        {
        }

        /// <summary>
        /// Point3.Invalid marks that a dummy points at no real coordinate.
        /// </summary>
        public DummyGeometry(string text) : base(text, Point3.Invalid)
        {
        }

        /// <summary>
        /// For a non-null object the text names its runtime type. For null it uses a fixed marker
        /// text.
        /// </summary>
        public DummyGeometry(object o) : this(o != null ? $"UNDONE: {o.GetType().Name}" : "__m_(O.O)_m__")
        {
        }
    }
   
    #endregion
}
