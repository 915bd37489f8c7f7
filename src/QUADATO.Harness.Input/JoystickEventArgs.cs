using System;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Input
{
    /// <summary>
    /// State of a joystick (6-axis input device) reported by the <see cref="InputManager"/>.
    /// </summary>
    public class JoystickEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data.
        /// </summary>
        public JoystickEventArgs(Vector3 position, Vector3 rotation, bool[] buttons, float period)
        {
            Position = position;
            Rotation = rotation;
            Buttons = buttons ?? new bool[0];
            Period = period;
        }

        /// <summary>The translation axes of the device.</summary>
        public Vector3 Position { get; private set; }

        /// <summary>The rotation axes of the device.</summary>
        public Vector3 Rotation { get; private set; }

        /// <summary>The states of the device's buttons.</summary>
        public bool[] Buttons { get; private set; }

        /// <summary>The rate of reports sent by the device (per second).</summary>
        public float Period { get; private set; }
    }
}
