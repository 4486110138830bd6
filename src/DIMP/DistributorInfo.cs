using System;
using System.Data;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DIMP.DAL.DistributorInfo
{
    /// <summary>
    /// Members of one year-month, as VIEW_DIS_INFMATION holds them.
    /// </summary>
    [XmlSchemaProvider("GetDataTableSchema")]
    public class VIEW_DIS_INFMATIONDataTable : DataTable
    {
        public VIEW_DIS_INFMATIONDataTable()
        {
            TableName = "VIEW_DIS_INFMATION";
            Columns.Add("YEARMONTH", typeof(string));
            Columns.Add("DISTRIBUTOR_ID", typeof(string));
            Columns.Add("DISTRIBUTOR_NAME", typeof(string));
            Columns.Add("SPONSOR_ID", typeof(string));
            Columns.Add("SHOP_ID", typeof(string));
        }

        /// <summary>
        /// The SOAP schema of the table: a DataTable's, whose own schema travels with its rows.
        /// </summary>
        public static new XmlSchemaComplexType GetDataTableSchema(XmlSchemaSet schemaSet)
        {
            return DataTable.GetDataTableSchema(schemaSet);
        }

        protected override Type GetRowType()
        {
            return typeof(VIEW_DIS_INFMATIONRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new VIEW_DIS_INFMATIONRow(builder);
        }
    }

    /// <summary>
    /// One member's row of VIEW_DIS_INFMATION.
    /// </summary>
    public class VIEW_DIS_INFMATIONRow : DataRow
    {
        internal VIEW_DIS_INFMATIONRow(DataRowBuilder builder) : base(builder)
        {
        }
    }
}
