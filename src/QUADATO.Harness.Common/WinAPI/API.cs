using System;
using System.Runtime.InteropServices;

namespace QUADATO.Harness.Common.WinAPI
{
    /// <summary>
    /// Windows API calls and helpers used by the controls.
    /// </summary>
    public static class API
    {
        /// <summary>
        /// A message of a thread's message queue (Win32 MSG).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            /// <summary>Window the message is for.</summary>
            public IntPtr hwnd;
            /// <summary>Message number.</summary>
            public uint message;
            /// <summary>First parameter.</summary>
            public IntPtr wParam;
            /// <summary>Second parameter (for mouse messages: x in the low word, y in the high word).</summary>
            public IntPtr lParam;
            /// <summary>Time the message was posted.</summary>
            public uint time;
            /// <summary>Cursor x at posting time, in screen coordinates.</summary>
            public int ptX;
            /// <summary>Cursor y at posting time, in screen coordinates.</summary>
            public int ptY;
        }

        [DllImport("user32.dll", EntryPoint = "PeekMessage", CharSet = CharSet.Auto)]
        private static extern bool NativePeekMessage(ref MSG msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove);

        /// <summary>
        /// Takes a look at (and, with <paramref name="remove"/> = 1, removes) the next queued message for
        /// <paramref name="hWnd"/> in the given range; false when there is none, or where the
        /// Windows message queue is not available.
        /// </summary>
        public static bool PeekMessage(ref MSG msg, IntPtr hWnd, uint filterMin, uint filterMax, uint remove)
        {
            try
            {
                return NativePeekMessage(ref msg, hWnd, filterMin, filterMax, remove);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// The low word of the value, as a signed number (e.g. the x of a mouse message).
        /// </summary>
        public static int SignedLOWORD(IntPtr value)
        {
            return (short)((long)value & 0xFFFF);
        }

        /// <summary>
        /// The high word of the low double word of the value, as a signed number (e.g. the y of a mouse message).
        /// </summary>
        public static int SignedHIWORD(IntPtr value)
        {
            return (short)(((long)value >> 16) & 0xFFFF);
        }
    }
}
