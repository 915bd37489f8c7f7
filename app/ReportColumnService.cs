using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Graphics.App
{
    /// <summary>
    /// The report columns of the nail-board tables, which the program provides to the library.
    /// The program has no reports: a table keeps the columns it holds, in their order.
    /// </summary>
    public class ReportColumnService : IReportColumnServiceForNailboard
    {
        /// <summary>No report columns to add.</summary>
        public void GetColumns(ITableColumns columns)
        {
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
