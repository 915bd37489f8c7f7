/*
 * Grid geometries drawn with a line weight in pixels. The rectangular grid is given by a width, a
 * height and line counts in each direction. The radial grid is given by the distance between
 * circles, a wedge count and a circle count. Lengths are stored as ValueHolderLight. The float
 * constructors tag them with the length unit from the current settings, while the ValueHolderLight
 * constructors take the holders as given. Every property setter stores its value and raises a
 * property change with a fixed name that identifies the field.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using System;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    [Serializable]
    public abstract class GridBaseGeometry : Geometry, IWindowFixedLineGeometry, IWindowFixedEdgeGeometry
    {
        [SerializedAttribute("lw")]
        protected int _weightPx; // line weight in px (fixed)

        /// <summary>
        /// Leaves the line weight at 0 and calls Geometry's parameterless constructor instead of
        /// base(true).
        /// </summary>
        protected GridBaseGeometry() { }

        protected GridBaseGeometry(int lineWeight)
            : base(true)
        {
            _weightPx = lineWeight;
        }

        public int LineWidth
        {
            get
            {
                return _weightPx;
            }
            set
            {
                _weightPx = value;
                RaisePropertyChanged("lineweight");
            }
        }

        /// <summary>
        /// EdgeWidth is the same value as LineWidth, so setting either one raises "lineweight".
        /// </summary>
        public int EdgeWidth
        {
            get
            {
                return LineWidth;
            }
            set
            {
                LineWidth = value;
            }
        }
    }

    [Serializable]
    [SerializedClass("g_gridRect")]
    public class RectangularGridGeometry : GridBaseGeometry
    {
        /// <summary>
        /// The strings given to SerializedAttribute are the keys for these fields; _countVert uses
        /// "cntW" and _countHoriz uses "cntH".
        /// </summary>
        [SerializedAttribute("sizeW")]
        protected ValueHolderLight _sizeW; //width            
        [SerializedAttribute("sizeH")]
        protected ValueHolderLight _sizeH; //height
        [SerializedAttribute("cntW")]
        protected int _countVert; //count vertical
        [SerializedAttribute("cntH")]
        protected int _countHoriz; //count horizontal

        protected RectangularGridGeometry() { }

        public RectangularGridGeometry(float width, float height, int horizontalCount, int verticalCount, int lineWeight)
            : base(lineWeight)
        {
            // Raw floats get the length unit from the current settings when the grid is built;
            // later changes to the settings do not touch these holders.
            var unit = Core.Settings.Settings.GetUnits().Length;
            _sizeW = new ValueHolderLight(width, unit);
            _sizeH = new ValueHolderLight(height, unit);
            _countVert = verticalCount;
            _countHoriz = horizontalCount;
        }

        /// <summary>
        /// Takes the holders as given, with no unit lookup; the horizontal count comes before the
        /// vertical count, as in the float constructor.
        /// </summary>
        public RectangularGridGeometry(ValueHolderLight width, ValueHolderLight height,
            int horizontalCount, int verticalCount, int lineWeight)
            : base(lineWeight)
        {
            _sizeH = height;
            _sizeW = width;
            _countHoriz = horizontalCount;
            _countVert = verticalCount;
        }

        public ValueHolderLight WindowWidth_V
        {
            get
            {
                return _sizeW;
            }
            set
            {
                _sizeW = value;
                RaisePropertyChanged("width");
            }
        }

        public ValueHolderLight WindowHeight_V
        {
            get
            {
                return _sizeH;
            }
            set
            {
                _sizeH = value;
                RaisePropertyChanged("height");
            }
        }

        public float WindowWidth
        {
            get
            {
                // The float view reads the holder through its conversion to float. The matching
                // setter writes SIValue on the existing holder instead of replacing it.
                return _sizeW;
            }
            set
            {
                _sizeW.SIValue = value;
                RaisePropertyChanged("width");
            }
        }

        public float WindowHeight
        {
            get
            {
                return _sizeH;
            }
            set
            {
                _sizeH.SIValue = value;
                RaisePropertyChanged("height");
            }
        }

        public int VerticalCount
        {
            get
            {
                return _countVert;
            }
            set
            {
                _countVert = value;
                RaisePropertyChanged("vertCnt");
            }
        }

        public int HorizontalCount
        {
            get
            {
                return _countHoriz;
            }
            set
            {
                _countHoriz = value;
                RaisePropertyChanged("horCnt");
            }
        }
    }

    [Serializable]
    [SerializedClass("g_gridRad")]
    public class RadialGridGeometry : GridBaseGeometry
    {
        [SerializedAttribute("cDist")]
        protected ValueHolderLight _circDist; //circle distance
        [SerializedAttribute("cntW")]
        protected int _wedgeCount; //count wedge
        [SerializedAttribute("cntC")]
        protected int _circleCount; //count circle

        protected RadialGridGeometry() { }

        /// <summary>
        /// Same pattern as the rectangular grid: a raw circle distance is wrapped in the settings'
        /// length unit.
        /// </summary>
        public RadialGridGeometry(float circleDistance, int wedgeCount, int circleCount, int lineWeight) : base(lineWeight)
        {
            var unit = Core.Settings.Settings.GetUnits().Length;
            _circDist = new ValueHolderLight(circleDistance, unit);
            _wedgeCount = wedgeCount;
            _circleCount = circleCount;
        }

        public RadialGridGeometry(ValueHolderLight circleDistance, int wedgeCount, int circleCount, int lineWeight)
          : base(lineWeight)
        {
            _circDist = circleDistance;
            _wedgeCount = wedgeCount;
            _circleCount = circleCount;
        }

        public ValueHolderLight CircleDistance_V
        {
            get
            {
                return _circDist;
            }
            set
            {
                _circDist = value;
                RaisePropertyChanged("circDist");
            }
        }

        /// <summary>
        /// The getter returns the holder converted to float; the setter changes SIValue in place
        /// and raises "circDist", as the CircleDistance_V setter does.
        /// </summary>
        public float CircleDistance
        {
            get
            {
                return _circDist;
            }
            set
            {
                _circDist.SIValue = value;
                RaisePropertyChanged("circDist");
            }
        }

        public int WedgeCount
        {
            get
            {
                return _wedgeCount;
            }
            set
            {
                _wedgeCount = value;
                RaisePropertyChanged("wedgeCount");
            }
        }

        public int CircleCount
        {
            get
            {
                return _circleCount;
            }
            set
            {
                _circleCount = value;
                RaisePropertyChanged("circleCount");
            }
        }
    }
}
