using QUADATO.Harness.Core.Utils;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object that takes part in copy, cut and paste.
    /// </summary>
    public interface IClipBoardSupport
    {
        /// <summary>Clipboard types that can be pasted into the object.</summary>
        FlexClipboard.Type SupportedClipBoardTypeIn { get; }

        /// <summary>Clipboard types that copy or cut of the object produce.</summary>
        FlexClipboard.Type SupportedClipBoardTypeOut { get; }
    }
}
