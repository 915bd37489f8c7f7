/*
 * A dialog control for inserting a table, exposing a two-dimensional string grid, caption, note
 * and settings, and shown through ShowDialog.
 */
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using System.Windows.Forms;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IfrmInsertTable : IFlexDynamicControl
    {
        string[,] Content { get; }
        string Caption { get; }
        string Note { get; }

        TableSettings GetTableSettings();
        DialogResult ShowDialog();
    }
}
