using QUADATO.Harness.Core;
using System;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// The delegate type for all event handlers dealing with mouse events and attached to the graphics control to react upon.
    /// </summary>
    public delegate EventResult BasicMouseDelegate(Object sender, FMouseEventArgs E);
}
