using System;
using System.Data;

namespace DIMP.DAL.OrderInfo
{
    /// <summary>
    /// Orders of one year-month, as VIEW_ORD holds them.
    /// </summary>
    public class VIEW_ORDDataTable : DataTable
    {
        public VIEW_ORDDataTable()
        {
            TableName = "VIEW_ORD";
            Columns.Add("ORDER_ID", typeof(string));
            Columns.Add("DISTRIBUTOR_ID", typeof(string));
            Columns.Add("PV", typeof(decimal));
        }
    }
}
