using System;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// Use this class for events from a joystick.
    /// </summary>
    public class FJoystickEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FJoystickEventArgs(JoystickEventArgs e, IGraphicsControl control)
        {
            // The values are copied at construction. Buttons keeps a reference to the same array
            // as the source arguments.
            Position = e.Position;
            Rotation = e.Rotation;
            Buttons = e.Buttons;
            Period = e.Period;
            // This is the view the operator is attached to, passed in by the caller rather than
            // taken from the joystick arguments.
            Control = control;
        }

        /// <summary>
        /// The position of the joystick expressed in a Vector3.
        /// </summary>
        public Vector3 Position { get; private set; }

        /// <summary>
        /// The rotation of the rotation expressed in a Vector3.
        /// </summary>
        public Vector3 Rotation { get; private set; }

        /// <summary>
        /// Gets the states of the buttons of the joystick.
        /// </summary>
        public bool[] Buttons { get; private set; }

        /// <summary>
        /// Gets the rate of reports sent by the device. (per second)
        /// </summary>
        public float Period { get; private set; }

        /// <summary>
        /// Gets the control that the event is triggered on.
        /// </summary>
        public IGraphicsControl Control { get; private set; }
    }
}
