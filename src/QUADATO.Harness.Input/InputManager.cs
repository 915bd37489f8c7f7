using System;

namespace QUADATO.Harness.Input
{
    /// <summary>
    /// Hands the state of an attached joystick (6-axis input device) to its listeners.
    /// Without such a device no joystick events arrive.
    /// </summary>
    public class InputManager : IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Occurs when the state of the joystick changes.
        /// </summary>
        public event JoystickHandler JoystickChanged;

        /// <summary>
        /// Reports a new joystick state to the listeners; called by the device driver.
        /// </summary>
        public void ReportJoystick(JoystickEventArgs e)
        {
            if (_disposed)
            {
                return;
            }
            JoystickChanged?.Invoke(e);
        }

        /// <summary>
        /// Stops reporting and drops the listeners.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            JoystickChanged = null;
        }
    }
}
