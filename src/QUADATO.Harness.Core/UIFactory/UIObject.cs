namespace QUADATO.Harness.Core.UIFactory
{
    /// <summary>
    /// Kinds of user interface controls a <see cref="UserControlFactory"/> creates.
    /// </summary>
    public enum UIObject
    {
        /// <summary>The dialog that inserts a table.</summary>
        InsertTable
    }
}
