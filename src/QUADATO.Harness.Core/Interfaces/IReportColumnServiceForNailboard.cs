using System.Collections.Generic;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// Supplies the report columns of the nail-board tables.
    /// </summary>
    public interface IReportColumnServiceForNailboard
    {
        /// <summary>Fills the default columns.</summary>
        void GetColumns(ITableColumns columns);

        /// <summary>Adds the columns of the custom properties of the nail board.</summary>
        void UpdateColumnsList(ITableColumns columns, object flexNailboard);

        /// <summary>The column names in their display order.</summary>
        List<string> GetColOrder(ITableColumns columns);
    }
}
