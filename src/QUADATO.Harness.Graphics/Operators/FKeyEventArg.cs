using System;
using System.Windows.Forms;

namespace QUADATO.Harness.Graphics.Operators
{
    /// <summary>
    /// Key Event Info Class
    /// </summary>
    public class FKeyEventArg : EventArgs
    {
        /// <summary>
        /// Alt Keys Definition
        /// </summary>
        public const Keys AltKey = Keys.RButton | Keys.ShiftKey | Keys.Alt;

        /// <summary>
        /// CTRL key
        /// </summary>
        public bool CTRL;

        /// <summary>
        /// ALT key
        /// </summary>
        public bool ALT;

        /// <summary>
        /// SHIFT key
        /// </summary>
        public bool SHIFT;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="e">Key the event arguments</param>
        public FKeyEventArg(KeyEventArgs e)
        {
            // The WinForms arguments already split the key from its modifiers, so the fields are
            // copied as they are.
            KeyCode = e.KeyCode;
            KeyData = e.KeyData;
            CTRL = e.Control;
            ALT = e.Alt;
            SHIFT = e.Shift;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="keydata">Direct key state information</param>
        public FKeyEventArg(Keys keydata)
        {
            // Masking with Keys.KeyCode strips the modifier bits. For example, Keys.Control |
            // Keys.A gives KeyCode A with CTRL true and ALT and SHIFT false.
            KeyCode = keydata & Keys.KeyCode;
            KeyData = keydata;
            CTRL = (keydata & Keys.Control) != 0;
            ALT = (keydata & Keys.Alt) != 0;
            SHIFT = (keydata & Keys.Shift) != 0;
        }

        /// <summary>
        /// Get/set key code
        /// </summary>
        public Keys KeyCode { get; set; }

        /// <summary>
        /// Get the data of the pressed key
        /// </summary>
        public Keys KeyData { get; private set; }
    }
}
