using QUADATO.Harness.Core;
using System;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// The delegate type for all event handler routines dealing with keyboard events and attached to the graphic control to react upon.
    /// </summary>
    public delegate EventResult BasicKeyDelegate(Object sender, FKeyEventArg E);
}
