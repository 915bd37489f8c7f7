using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Graphics.App
{
    /// <summary>
    /// The report columns of the nail-board tables, which the program provides to the library.
    /// The program has no reports: a table's default columns are the column names its column class declares.
    /// </summary>
    public class ReportColumnService : IReportColumnServiceForNailboard
    {
        /// <summary>Adds, visible, each column name that the column class declares as a string constant.</summary>
        public void GetColumns(ITableColumns columns)
        {
            foreach (FieldInfo field in columns.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
            {
                if (field.IsLiteral && field.FieldType == typeof(string))
                {
                    columns.Add((string)field.GetRawConstantValue(), true);
                }
            }
        }

        /// <summary>No custom properties to add as columns.</summary>
        public void UpdateColumnsList(ITableColumns columns, object flexNailboard)
        {
        }

        /// <summary>The table's own columns, in their order.</summary>
        public List<string> GetColOrder(ITableColumns columns)
        {
            return columns.Keys.ToList();
        }
    }
}
