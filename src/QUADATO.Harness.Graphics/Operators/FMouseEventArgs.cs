using System;
using System.Windows.Forms;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// Often used event args for mouse events
    /// </summary>
    public sealed class FMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Pixel Location Point
        /// </summary>
        private Point3 _pixel;
        
        /// <summary>
        /// Transformed Window Location
        /// </summary>
        private Point3 _window;

        /// <summary>
        /// Transformed World Location
        /// </summary>
        private Point3 _world;

        /// <summary>
        /// Intersection on clip Plane
        /// </summary>
        private Point3 _clipPt;
        
        /// <summary>
        /// Computed World Location
        /// </summary>
        private Point3 _compWL;

        /// <summary>
        /// Graphics View
        /// </summary>
        private IGraphicsControl _view;

        /// <summary>
        /// Computation Flag
        /// </summary>
        private bool _computed;

        /// <summary>
        /// Mouse "action" field
        /// </summary>
        public int Delta;

        /// <summary>
        /// CTRL key pressed flag
        /// </summary>
        public bool CTRL;

        /// <summary>
        /// ALT key pressed flag
        /// </summary>
        public bool ALT;

        /// <summary>
        /// SHIFT key pressed flag
        /// </summary>
        public bool SHIFT;

        /// <summary>
        /// Left Button Pressed Flag
        /// </summary>
        public bool LButton;

        /// <summary>
        /// Right Button Pressed Flag
        /// </summary>
        public bool RButton;

        /// <summary>
        /// Middle Button Pressed Flag
        /// </summary>
        public bool MButton;

        /// <summary>
        /// The clip plane defaults to XY. Assigning ClipPlane discards cached points so ClipLoc is
        /// recomputed against the new plane.
        /// </summary>
        private Plane _clipPlane = Plane.PlaneXY;
        /// <summary>
        /// Constructor
        /// </summary>
        public FMouseEventArgs(MouseEventArgs e, IGraphicsControl Ctr)
            : this(Ctr)
        {
            // set pixel coordinates and button flags
            SetPosOnly(e);
        }

        /// <summary>
        // Constructor
        /// </summary>
        public FMouseEventArgs(IGraphicsControl Ctr)
        {
            // PixelLoc stays at zero until SetPosOnly runs. Modifier keys are read from
            // Control.ModifierKeys at construction, not taken from any MouseEventArgs.
            _view = Ctr;
            _pixel = new Point3();
            _world = new Point3();
            _window = new Point3();
            _compWL = new Point3();

            // verify modifier keys
            SHIFT = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            ALT = (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
            CTRL = (Control.ModifierKeys & Keys.Control) == Keys.Control;

            // mark computation flag as false
            _computed = false;
        }

        /// <summary>
        /// Get pixel coordinates point
        /// </summary>
        public Point3 PixelLoc
        {
            get { return _pixel; }
        }

        /// <summary>
        /// Get world coordinates point
        /// </summary>
        public Point3 WorldLoc
        {
            get
            {
                // Points are computed lazily on first read. Every transform is done at once from
                // the current pixel.
                if ( !_computed )
                {
                    // view may need compute points 
                    SetPoints();
                }
                return _world;
            }
        }

        /// <summary>
        /// Get window coordinates point
        /// </summary>
        public Point3 WindowLoc
        {
            get
            {
                if ( !_computed )
                {
                    // view may need compute points 
                    SetPoints();
                }
                return _window;
            }
        }

        /// <summary>
        /// Get intersection with clip plane
        /// </summary>
        public Point3 ClipLoc
        {
            get
            {
                if ( !_computed )
                {
                    SetPoints();
                }
                return _clipPt;
            }
        }

        public Plane ClipPlane
        { 
            get{return _clipPlane;}
            set
            {
                _clipPlane = value;
                // The next read recomputes every point. This also resets ComputedWorldLoc to the
                // raw world point, dropping any value assigned earlier.
                _computed = false;
            }
            
        }

        /// <summary>
        /// Get/set computed location in world coordinates
        /// </summary>
        public Point3 ComputedWorldLoc
        {
            get
            {
                if ( !_computed )
                {
                    // view may need compute points 
                    SetPoints();
                }

                return _compWL;
            }

            // SetPoints runs first so that a later lazy computation cannot overwrite the value
            // assigned here. Once this runs, _computed stays true.
            set
            {
                // mark computed points and set points
                if ( !_computed )
                {
                    SetPoints();
                }
                _compWL = value;
                _computed = true;
            }
        }

        /// <summary>
        /// Set computed pixel to world, and window coordinates
        /// </summary>
        private void SetPoints()
        {
            // With no view attached, world, window and clip points are all Point3.Zero.
            _world = _view != null ? _view.PixelToWorld(_pixel) : Point3.Zero; //!< Transform pixel to world
            _window = _view != null ? _view.PixelToWindow(_pixel) : Point3.Zero; //!< Transform pixel to window
            _clipPt = _view != null ? _view.PixelToWorld(_pixel,_clipPlane) : Point3.Zero;
            Math3D.NormalizeManhattan(_window);//!< Normalize window point3
            // Each recompute resets the computed location to the plain world point.
            _compWL = _world;
            _computed = true; //!< Set computation flag
        }

        /// <summary>
        /// Set point coordinates and button flags
        /// </summary>
        public void SetPosOnly(MouseEventArgs E)
        {
            // _computed is left unchanged, so points already cached keep the values from the
            // previous pixel.
            _pixel.Set(E.X, E.Y, 0);

            // Each button is tested as a bit, so chorded presses set more than one flag.
            LButton = ((E.Button & MouseButtons.Left) != 0);
            MButton = ((E.Button & MouseButtons.Middle) != 0);
            RButton = ((E.Button & MouseButtons.Right) != 0);
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        public override string ToString()
        {
            // Prints _world as last stored without triggering SetPoints. Before any computation it
            // is zero.
            return string.Format("Pixel {0} | World {1}", _pixel.ToString(), _world.ToString());
        }
    }
}
