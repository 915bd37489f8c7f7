using System;
using System.Windows.Forms;
using QUADATO.Harness.Common.Events;

namespace QUADATO.Harness.Input
{
    /// <summary>
    /// A control whose key strokes drive the action shortcuts.
    /// </summary>
    public interface ActionShortCutKeySource
    {
        /// <summary>Occurs when a key is pressed in the source.</summary>
        event KeyEventHandler on_KeyDown;

        /// <summary>Occurs when a key is released in the source.</summary>
        event KeyEventHandler on_KeyUp;

        /// <summary>Occurs when a command (shortcut) key is processed; a handler marks it handled to take it.</summary>
        event EventHandler<HandledEventArgs<Keys>> on_ProcessCmdKey;
    }
}
