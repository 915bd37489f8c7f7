using System.Windows.Forms;
using QUADATO.Harness.Common.LrsSystem;

namespace QUADATO.Harness.Core.Controls
{
    /// <summary>
    /// Message boxes whose texts are looked up in the localized string resources by section and key.
    /// </summary>
    public static class FlexMessageBox
    {
        /// <summary>
        /// Shows the localized error message of <paramref name="key"/> in <paramref name="section"/> (the key itself when it has no text).
        /// </summary>
        public static DialogResult Error(string section, string key)
        {
            string text = LRS.Instance[section, key, key];
            string caption = LRS.Instance["Error", "Error"];
            return MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
