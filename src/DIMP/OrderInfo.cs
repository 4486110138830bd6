using System;
using System.Data;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DIMP.DAL.OrderInfo
{
    /// <summary>
    /// Orders of one year-month, as VIEW_ORD holds them.
    /// </summary>
    [XmlSchemaProvider("GetDataTableSchema")]
    public class VIEW_ORDDataTable : DataTable
    {
        public VIEW_ORDDataTable()
        {
            TableName = "VIEW_ORD";
            Columns.Add("ORDER_ID", typeof(string));
            Columns.Add("DISTRIBUTOR_ID", typeof(string));
            Columns.Add("PV", typeof(decimal));
        }

        /// <summary>
        /// The SOAP schema of the table: a DataTable's, whose own schema travels with its rows.
        /// </summary>
        public static new XmlSchemaComplexType GetDataTableSchema(XmlSchemaSet schemaSet)
        {
            return DataTable.GetDataTableSchema(schemaSet);
        }
    }
}
