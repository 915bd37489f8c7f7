using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// Base Operator
    /// </summary>
    public class BaseOperator: IDisposable
    {
        #region Constructors
        
        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="view">Associated view</param>
        public BaseOperator(IGraphicsControl view)
            : this(view, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view">Associated Graphics View</param>
        /// <param name="handlemoveAlways">Handle move event always</param>
        /// <param name="propertyEditor">Optional Property Editor (Used by EdgeOperator)</param>
        public BaseOperator(IGraphicsControl view, bool handlemoveAlways, IPropertyReflectionEditor propertyEditor = null)
        {
            // The fields are assigned before the Attach call at the end of this constructor.
            // Attach is virtual, so an override runs before the derived constructor body and sees
            // only these base fields.
            Log.WriteVerbose("OpConstr: " + this);
            // This must start as Detached, or the guard in Attach would skip subscribing to the
            // view's events.
            _State = OperatorState.Detached;
            _View = view;
            _trackMove = handlemoveAlways;
            _propertyEditor = propertyEditor;
            TrackJoystick = true;
            // Note: Attach here is unsafe as it calls the virtual Attach method.  This
            // goes agains .net guidlines, but no other solution has been found.  This
            // should be noted in any implementation of this class.
            Attach();
        }

        #endregion

        #region Protected Fields

        /// <summary>
        /// Property Editor (not all operators utilize this)
        /// </summary>
        protected IPropertyReflectionEditor _propertyEditor;

        /// <summary>
        /// Track Mouse Always Move
        /// </summary>
        protected bool _trackMove;

        /// <summary>
        /// First figure point
        /// </summary>
        protected Point3 _ptFirst;

        /// <summary>
        /// Last figure point
        /// </summary>
        protected Point3 _ptLast;

        /// <summary>
        /// New (temp) figure point
        /// </summary>
        protected Point3 _ptNew;

        /// <summary>
        /// Associated View
        /// </summary>
        protected IGraphicsControl _View;

        /// <summary>
        /// Operator finished flag
        /// </summary>
        protected bool _finished;

        /// <summary>
        /// Disposed flag
        /// </summary>
        protected bool _Disposed;

        /// <summary>
        /// The cast throws InvalidCastException when the view is not a WinForms Control. A null
        /// view yields null.
        /// </summary>
        protected Control _ViewC
        {
            get { return (Control)_View; }
        }

        /// <summary>
        /// Current State
        /// </summary>
        protected OperatorState _State;

        #endregion

        #region FW-Events

        /// <summary>
        /// Operator finished event
        /// </summary>
        public event EventHandler OperatorFinished;

        /// <summary>
        /// Object created event
        /// </summary>
        public event OpCreateObjectEventHandler ObjectCreated;

        /// <summary>
        /// Stage finished event
        /// </summary>
        public event OpStageFinishedEventHandler StageFinished;

        /// <summary>
        /// operator break event
        /// </summary>
        public event OpBreak OperatorBreak;

        #endregion

        #region Public Properties

        /// <summary>
        /// Is track mouse always move
        /// </summary>
        public bool TrackMouseAlways
        {
            get { return _trackMove; }
        }
        
        /// <summary>
        /// Should this operator track joystick events
        /// </summary>
        public bool TrackJoystick { get; set; }

        /// <summary>
        /// Clone returned operator
        /// </summary>
        /// <returns>Clone operator</returns>
        public virtual BaseOperator Clone()
        {
            // The clone is built through the constructor, so it attaches to the same view at once.
            // The property editor is not passed on.
            return new BaseOperator(_View, _trackMove);
        }

        /// <summary>
        /// Get operator name
        /// </summary>
        /// <returns>Operator's name</returns>
        public virtual string GetName()
        {
            return "BaseOperator";
        }

        /// <summary>
        /// et/set first figure point
        /// </summary>
        public Point3 FirstPoint
        {
            get { return _ptFirst; }
            set { _ptFirst = value; }
        }

        /// <summary>
        /// Get/set last figure point
        /// </summary>
        public Point3 LastPoint
        {
            get { return _ptLast; }
            set { _ptLast = value; }
        }

        /// <summary>
        /// Get/set new(temp) figure point
        /// </summary>
        public Point3 NewPoint
        {
            get { return _ptNew; }
            set { _ptNew = value; }
        }

        /// <summary>
        /// Get/set Graphics View
        /// </summary>
        public IGraphicsControl View
        {
            get { return _View; }
            // Replacing the view here does not move the event subscriptions. Detach works on the
            // current view, so the order of calls matters.
            set { _View = value; }
        }

        /// <summary>
        /// Check if the current state is attached
        /// </summary>
        public bool Running
        {
            // True only between Attach and Detach. It does not reflect the finished flag.
            get { return (_State == OperatorState.Attached); }
        }

        /// <summary>
        /// New - First diff point get
        /// </summary>
        public Vector3 NewDiff
        {
            // This is the offset from the first point to the temporary point. For example, first
            // (1,2,0) and new (4,6,0) give (3,4,0).
            get { return (_ptNew - _ptFirst).ToVector3(); }
        }

        /// <summary>
        /// Last - First diff point get
        /// </summary>
        public Vector3 LastDiff
        {
            // This is the same offset using the last point. It equals NewDiff once the last point
            // is set to the new point.
            get { return (_ptLast - _ptFirst).ToVector3(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Raise object created event
        /// </summary>
        public virtual void RaiseObjectCreated(IRenderable createdObject)
        {
            LogSuperVerbose("Object created: " + this);

            // Without subscribers, nothing is dereferenced, so a null createdObject passes. With
            // subscribers, the log line below reads its Name and ID.
            if ( ObjectCreated != null )
            {
                LogSuperVerbose("OpObjCreated, Type: {0}, Name: {1}, ID: {2}".FormatMe(createdObject.ToString(), createdObject.Name, createdObject.ID));
                ObjectCreated(this, new OpCreateEventArgs<IRenderable>(createdObject));
            }
        }

        /// <summary>
        /// Raise Stage Finished Event
        /// </summary>
        /// <param name="e">Stage Finish Arguments</param>
        public void RaiseStageFinished(OpStageEventArgs e)
        {
            LogSuperVerbose("Stage finished: " + this);

            // The null check lets stage and break events be raised safely when nobody has
            // subscribed.
            if ( StageFinished != null )
                StageFinished(this, e);
        }

        /// <summary>
        /// Raise Stage Finished Event
        /// </summary>
        /// <param name="eid">Stage ID</param>
        public void RaiseStageFinished(int eid)
        {
            RaiseStageFinished(new OpStageEventArgs(eid));
        }

        /// <summary>
        /// Rise Operator Break Event
        /// </summary>
        public void RaiseOperatorBreak()
        {
            LogSuperVerbose("Break: " + this);

            if ( OperatorBreak != null )
                OperatorBreak(this, new EventArgs());
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raise Operator finished event
        /// </summary>
        protected void OnOperatorFinished()
        {
            LogSuperVerbose("Finished: " + this);

            // The flag is set before the event is raised, so handlers already see the operator as
            // finished. From then on, every mouse and joystick event returns Break. Key events are
            // not gated by this flag.
            _finished = true;

            if ( OperatorFinished != null )
                OperatorFinished(this, new EventArgs());
        }

        /// <summary>
        /// Compute Origin
        /// </summary>
        /// <param name="rndrs">Renderables List</param>
        /// <returns>Origin Point</returns>
        protected Point3 ComputeOrigin(List<IRenderable> rndrs)
        {
            // Only ITransformRenderable items are counted; everything else in the list is ignored.
            var count = 0;
            var origin = Point3.Invalid;
            var sph = Sphere.Invalid;

            foreach ( var graphObj in rndrs )
            {
                var root = graphObj as ITransformRenderable;
                if ( root != null )
                {
                    sph.Add(graphObj.BoundingSphere);
                    origin = root.Origin;
                    count++;
                }
            }

            // With exactly one transformable item, its own Origin is returned. With two or more,
            // the center of their combined bounding spheres is returned. With none, or an empty
            // list, the center of Sphere.Invalid is returned.
            return (count == 1) ? origin : sph.center;
        }

        #endregion

        #region Point Coords

        /// <summary>
        /// PixelToWorld
        /// </summary>
        /// <param name="point">Point to transfrom</param>
        /// <returns>Transformed point</returns>
        public Point3 PixelToWorld(Point3 point)
        {
            // Without a view there is nothing to project with, so Invalid is returned, as after
            // Dispose.
            if ( _View == null ) return Point3.Invalid;
            return _View.PixelToWorld(point);
        }

        /// <summary>
        /// PixelToWorld
        /// </summary>
        /// <param name="point">Point to transfrom</param>
        /// <param name="clipPlane">Clipping Plane to Use</param>
        /// <returns>Transformed point</returns>
        public Point3 PixelToWorld(Point3 point, Plane clipPlane)
        {
            if ( _View == null ) return Point3.Invalid;
            return _View.PixelToWorld(point, clipPlane);
        }

        /// <summary>
        /// PixelToWorld
        /// </summary>
        /// <param name="point">Point to transfrom</param>
        /// <param name="clipRay">Clipping Ray to Use</param>
        /// <returns>Transformed point</returns>
        public Point3 PixelToWorld(Point3 point, Ray clipRay)
        {
            if ( _View == null ) return Point3.Invalid;
            return _View.PixelToWorld(point, clipRay);
        }

        /// <summary>
        /// WindowToWorld
        /// </summary>
        /// <param name="window">Point to transfrom</param>
        /// <returns>Transformed point</returns>
        public Point3 WindowToWorld(Point3 window)
        {
            if ( _View == null ) return Point3.Invalid;
            return _View.WindowToWorld(window);
        }

        /// <summary>
        /// WindowToPixel
        /// </summary>
        /// <param name="window">Point to transfrom</param>
        /// <returns>Transformed point</returns>
        public Point3 WindowToPixel(Point3 window)
        {
            if ( _View == null ) return Point3.Invalid;
            return _View.WindowToPixel(window);
        }

        /// <summary>
        /// WorldToWindow
        /// </summary>
        /// <param name="world">Point to transfrom</param>
        /// <returns>Transformed point</returns>
        public Point3 WorldToWindow(Point3 world)
        {
            if ( _View == null ) return Point3.Invalid;
            return _View.WorldToWindow(world);
        }

        /// <summary>
        /// WorldToPixel
        /// </summary>
        /// <param name="world">Point to transfrom</param>
        /// <returns>Transformed point</returns>
        public Point3 WorldToPixel(Point3 world)
        {
            if ( _View == null ) return Point3.Invalid;
            return _View.WorldToPixel(world);
        }

        #endregion

        #region Operator Events

        private EventResult OnMouseDown(object sender, FMouseEventArgs E)
        {
            // A finished operator answers Break without calling any virtual handler.
            if ( _finished )
                return EventResult.Break;

            // Only one button handler runs per event, checked in the order left, middle, right. A
            // left-and-right press reaches only OnLMouseDown.
            if ( E.LButton )
            {
                LogMouseEvent("Down", "Left", E);
                return OnLMouseDown(sender, E);
            }

            if ( E.MButton )
            {
                LogMouseEvent("Down", "Middle", E);
                return OnMMouseDown(sender, E);
            }

            if ( E.RButton )
            {
                LogMouseEvent("Down", "Right", E);
                return OnRMouseDown(sender, E);
            }

            return EventResult.NoOp;
        }

        private EventResult OnMouseMove(object sender, FMouseEventArgs E)
        {
            if ( _finished )
                return EventResult.Break;

            if ( E.LButton )
                return OnLMouseMove(sender, E);

            if ( E.MButton )
                return OnMMouseMove(sender, E);

            if ( E.RButton )
                return OnRMouseMove(sender, E);

            // A move with no button pressed is forwarded only when the operator was built to track
            // moves always. Otherwise it is NoOp.
            return _trackMove ? On_MouseMove(sender, E) : EventResult.NoOp;
        }

        private EventResult OnMouseUp(object sender, FMouseEventArgs E)
        {
            if ( _finished )
                return EventResult.Break;

            if ( E.LButton )
            {
                LogMouseEvent("Up", "Left", E);
                return OnLMouseUp(sender, E);
            }

            if ( E.MButton )
            {
                LogMouseEvent("Up", "Middle", E);
                return OnMMouseUp(sender, E);
            }

            if ( E.RButton )
            {
                LogMouseEvent("Up", "Right", E);
                return OnRMouseUp(sender, E);
            }

            return EventResult.NoOp;
        }

        private EventResult JoystickMoved(object sender, FJoystickEventArgs E)
        {
            if ( _finished )
                return EventResult.Break;

            // TrackJoystick is not checked here; joystick events are forwarded whenever the
            // operator is attached and not finished.
            return OnJoystick(sender, E);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            LogKeyEvent("Down", e);

            // The WinForms event is marked handled only when the derived handler returns Break.
            // NoOp and other results let the key pass on.
            if ( OnKeyDown(sender, new FKeyEventArg(e)) == EventResult.Break )
            {
                e.Handled = true;
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            LogKeyEvent("Up", e);

            if ( OnKeyUp(sender, new FKeyEventArg(e)) == EventResult.Break )
            {
                e.Handled = true;
            }
        }

        #endregion

        #region Virtual Operator Events

        /// <summary>
        /// virtual Mouse hover event
        /// </summary>
        public virtual EventResult OnMouseHover(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual LMouseDown event
        /// </summary>
        public virtual EventResult OnLMouseDown(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual MMouseDown event
        /// </summary>
        public virtual EventResult OnMMouseDown(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual RMouseDown event
        /// </summary>
        public virtual EventResult OnRMouseDown(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual MMouse move event
        /// </summary>
        public virtual EventResult On_MouseMove(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual LMouse move  event
        /// </summary>
        public virtual EventResult OnLMouseMove(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual MMouseMove event
        /// </summary>
        public virtual EventResult OnMMouseMove(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual RMouseMove event
        /// </summary>
        public virtual EventResult OnRMouseMove(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual LMouseUp event
        /// </summary>
        public virtual EventResult OnLMouseUp(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual MMouseUp event
        /// </summary>
        public virtual EventResult OnMMouseUp(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual RMouseUp event
        /// </summary>
        public virtual EventResult OnRMouseUp(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual MouseWheel event
        /// </summary>
        public virtual EventResult OnMouseWheel(object sender, FMouseEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// Virtual method, for joystick events coming from the view
        /// </summary>
        public virtual EventResult OnJoystick(object sender, FJoystickEventArgs E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual key down event
        /// </summary>
        public virtual EventResult OnKeyDown(object sender, FKeyEventArg E)
        {
            return EventResult.NoOp;
        }

        /// <summary>
        /// virtual key up event
        /// </summary>
        public virtual EventResult OnKeyUp(object sender, FKeyEventArg E)
        {
            return EventResult.NoOp;
        }

        #endregion

        #region Attach/Detach

        /// <summary>
        /// Attach events
        /// </summary>
        public virtual void Attach()
        {
            LogVerbose("Attach " + ToString() + "View: " + (_View != null).ToString( )+ "State: " + _State.ToString());

            if ( _View == null )
                return;

            // This guard makes Attach idempotent. A second call, for example from a derived class
            // after the constructor has already attached, subscribes nothing twice.
            if ( _State != OperatorState.Attached )
            {
                _View.on_MouseDown += OnMouseDown;
                // Moves are logged nowhere, unlike down and up.
                _View.on_MouseMove += OnMouseMove;
                _View.on_MouseUp += OnMouseUp;
                // The wheel goes straight to the public virtual handler, so unlike the other mouse
                // events it is still delivered after the operator has finished.
                _View.on_MouseWheel += OnMouseWheel;
                _View.on_JoystickMove += JoystickMoved;
                _View.on_KeyDown += OnKeyDown;
                _View.on_KeyUp += OnKeyUp;
                _State = OperatorState.Attached;
            }
        }

        /// <summary>
        /// Detach events
        /// </summary>
        public virtual void Detach()
        {
            LogVerbose("Detach " + ToString() + "View: " + (_View != null).ToString() + "State: " + _State.ToString());

            if ( _View == null )
                return;

            // This guard makes Detach idempotent. The state goes back to Detached, so a later
            // Attach can subscribe again.
            if ( _State != OperatorState.Detached )
            {
                _View.on_MouseDown -= OnMouseDown;
                _View.on_MouseMove -= OnMouseMove;
                _View.on_MouseUp -= OnMouseUp;
                _View.on_MouseWheel -= OnMouseWheel;
                _View.on_JoystickMove -= JoystickMoved;
                _View.on_KeyDown -= OnKeyDown;
                _View.on_KeyUp -= OnKeyUp;
                _State = OperatorState.Detached;
            }
        }
        #endregion

        #region Logging

        /// <summary>
        /// Logs a key event to the SuperVerbose log
        /// </summary>
        public static void LogKeyEvent(string type, KeyEventArgs args)
        {
            // KeyData includes the modifier bits that KeyCode omits, so both are logged.
            LogSuperVerbose("Key {0}: KeyCode {1}, KeyData {2}".FormatMe(type, args.KeyCode, args.KeyData));
        }

        /// <summary>
        /// Logs a mouse event to the SuperVerbose log
        /// </summary>
        public static void LogMouseEvent(string type, string button, FMouseEventArgs args)
        {
            var location = "Window: {0}, Pixel: {1}, World {2}".FormatMe(args.WindowLoc, args.PixelLoc, args.WorldLoc);
            LogSuperVerbose("Mouse {0} - {1}: {2}".FormatMe(type, button, location));
        }

        /// <summary>
        /// Logs a verbose message
        /// </summary>
        public static void LogVerbose(string msg)
        {
            Log.WriteVerbose("Operator: " + msg);
        }

        /// <summary>
        /// Logs a super verbose messages
        /// </summary>
        public static void LogSuperVerbose(string msg)
        {
            Log.WriteSuperVerbose("Operator: " + msg);
        }


        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Dispose operator routine
        /// </summary>
        public virtual void Dispose()
        {
            // This log line is written on every call, including the repeated calls that return
            // just below.
            Log.WriteVerbose("OpDispose: {0}, Disposed: {1}", ToString(), _Disposed.ToString());

            // If Dispose has already been called, stop here
            if (_Disposed)
                return;

            // The detach and the clearing of OperatorFinished happen only while a view is still
            // held. The other three events keep their subscribers.
            if (_View != null)
            {
                if (_State != OperatorState.Detached)
                {
                    Detach();
                }

                // Null out any links
                OperatorFinished = null;
            }

            // After disposal, every coordinate helper returns Point3.Invalid, because the view
            // reference is gone.
            _View = null;
            _Disposed = true;
        }

        #endregion
    }
}
