/*
 * Measurement annotations that show their value as text. The base class turns text display on and
 * off, fixes the line width at 1, and builds the read-only Text from GetText. Its static helpers
 * format a number as an angle or a length in the configured units. The linear measure keeps a
 * start and an end point and places its text at their midpoint. The text is a custom string when
 * one is set, otherwise the formatted distance between the points.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;
using System;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    public abstract class MeasureBaseGeometry : Geometry, IWindowFixedLineGeometry, IWindowFixedTextGeometry, ITextGeometry
    {
        bool _showText;

        protected MeasureBaseGeometry() : base(true)
        {

        }

        public bool ShowText
        {
            get
            {
                return _showText;
            }
            set
            {
                _showText = value;
                RaisePropertyChanged("showtext");
            }
        }

        /// <summary>
        /// Writes are dropped, so the line width is always 1.
        /// </summary>
        public int LineWidth
        {
            get { return 1; }
            set { } //ignored, always 1
        }

        protected abstract string GetText();

        /// <summary>
        /// Text is read-only in effect: the setter ignores its value and the getter rebuilds the
        /// string from GetText each time.
        /// </summary>
        public string Text
        {
            get
            {
                return GetText();
            }
            set { } //ignore
        }

        /// <summary>
        /// Both helpers format through ConvertProp, using the unit class passed in.
        /// </summary>
        public static string Angle2string(double ang)
        {
            return ConvertProp.ValueToStringD(ang, Common.UNIT_CLASS.ANGLE);
        }

        public static string Length2string(double len)
        {
            return ConvertProp.ValueToStringD(len, Common.UNIT_CLASS.LENGTH);
        }
    }

    [Serializable]
    [SerializedClass("g_linMes")]
    public class MeasureLinearGeometry : MeasureBaseGeometry, ITextGeometry
    {
        [SerializedAttribute("start")]
        Point3 _startPoint;

        [SerializedAttribute("end")]
        Point3 _endPoint;

        [SerializedAttribute("customTxt")]
        string _textCustom;

        public MeasureLinearGeometry() { }

        public MeasureLinearGeometry(Point3 start, Point3 end)
        {
            _startPoint = start;
            _endPoint = end;
        }

        public Point3 StartPoint
        {
            get
            {
                return _startPoint;
            }
            set
            {
                _startPoint = value;
                RaisePropertyChanged("startpoint");
            }
        }

        public Point3 EndPoint
        {
            get
            {
                return _endPoint;
            }
            set
            {
                _endPoint = value;
                RaisePropertyChanged("endpoint");
            }
        }

        public Point3 TextPosition
        {
            get { return ComputeTextPosition(_startPoint, _endPoint); }
        }

        public string CustomText
        {
            get
            {
                return _textCustom;
            }
            set
            {
                _textCustom = value;
                RaisePropertyChanged("customText");
            }
        }

        /// <summary>
        /// Only null falls back to the measured length; an empty custom string is shown as it is.
        /// Example: from (0,0,0) to (3,4,0) with no custom text gives 5, formatted as a length.
        /// </summary>
        protected override string GetText()
        {
            return _textCustom ?? Length2string(Math3D.Distance(_startPoint, _endPoint));
        }

        /// <summary>
        /// The midpoint: for (0,0,0) and (3,4,0) it is (1.5,2,0).
        /// </summary>
        private Point3 ComputeTextPosition(Point3 start, Point3 end)
        {
            return 0.5f * (start + end);
        }

        //calling this method will trigger some actions like:
        //update text position, or length
        //anytime anything's inside this geometry has changed, it's good
        //to call this method
        public void Update()
        {
            RaisePropertyChanged("");
        }
    }
}
