/*
 * An event handler signature taking a sender and OpStageEventArgs.
 */
using System;

namespace QUADATO.Harness.Graphics.Operators
{
    public delegate void OpStageFinishedEventHandler(Object sender, OpStageEventArgs e);
}
