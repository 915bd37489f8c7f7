using System;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>Common event handler for a break of an operator action.</summary>
    /// <remarks>Use this as a parameter for all operators which need to interact with other (especially: independent) systems</remarks>
    public delegate void OpBreak(Object sender, EventArgs e);
}
