using System.Diagnostics;
using System.Windows.Forms;

namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Developer diagnostics ("red pill"): checks that report a broken expectation to the
    /// log, naming the developer who owns the code.
    /// </summary>
    public static class RedPillMod
    {
        /// <summary>
        /// Owner named by <see cref="FailByPET"/>.
        /// </summary>
        public const string PetOwner = "PET";

        /// <summary>
        /// Developer mode: failures are also shown in a message box (when asked) and hidden
        /// developer properties are shown.
        /// </summary>
        public static bool IsActive { get; set; }

        /// <summary>
        /// Reports a failure when <paramref name="condition"/> is false.
        /// </summary>
        public static void Assert(bool condition, string owner, string message, bool important = false, bool showMessage = false, bool breakIntoDebugger = false)
        {
            if (!condition)
            {
                Fail(owner, message, important, showMessage, breakIntoDebugger);
            }
        }

        /// <summary>
        /// Reports a failure: writes it to the log (as an error when important), shows it in
        /// developer mode when asked, and breaks into an attached debugger when asked.
        /// </summary>
        public static void Fail(string owner, string message, bool important = true, bool showMessage = false, bool breakIntoDebugger = false)
        {
            string text = "RedPill [" + owner + "]: " + message;
            if (important)
            {
                Log.Error(text);
            }
            else
            {
                Log.Write(text);
            }
            if (showMessage && IsActive)
            {
                MessageBox.Show(text, "RedPill");
            }
            if (breakIntoDebugger && Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// Reports a failure owned by the product engineering team.
        /// </summary>
        public static void FailByPET(string message)
        {
            Fail(PetOwner, message);
        }
    }
}
