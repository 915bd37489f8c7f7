using QUADATO.Harness.Core;
using System;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// The delegate type for all event handler routines dealing with joystick events and attached to the graphics control to react upon.
    /// </summary>
    public delegate EventResult BasicJoystickDelegate(Object sender, FJoystickEventArgs E);
}
