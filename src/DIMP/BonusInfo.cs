using System;
using System.Data;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DIMP.DAL.BonusInfo
{
    /// <summary>
    /// Members' bonus totals of one year-month, as VIEW_BNS_MASTER holds them.
    /// </summary>
    [XmlSchemaProvider("GetDataTableSchema")]
    public class VIEW_BNS_MASTERDataTable : DataTable
    {
        public VIEW_BNS_MASTERDataTable()
        {
            TableName = "VIEW_BNS_MASTER";
            Columns.Add("DISTRIBUTOR_ID", typeof(string));
            Columns.Add("SS", typeof(decimal));
            Columns.Add("DS", typeof(decimal));
            Columns.Add("SE", typeof(decimal));
            Columns.Add("XBH", typeof(decimal));
            Columns.Add("TB", typeof(decimal));
        }

        /// <summary>
        /// The SOAP schema of the table: a DataTable's, whose own schema travels with its rows.
        /// </summary>
        public static new XmlSchemaComplexType GetDataTableSchema(XmlSchemaSet schemaSet)
        {
            return DataTable.GetDataTableSchema(schemaSet);
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public VIEW_BNS_MASTERRow this[int index]
        {
            get { return (VIEW_BNS_MASTERRow)Rows[index]; }
        }

        protected override Type GetRowType()
        {
            return typeof(VIEW_BNS_MASTERRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new VIEW_BNS_MASTERRow(builder);
        }
    }

    /// <summary>
    /// One member's bonus totals.
    /// </summary>
    public class VIEW_BNS_MASTERRow : DataRow
    {
        internal VIEW_BNS_MASTERRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string DISTRIBUTOR_ID
        {
            get { return (string)this["DISTRIBUTOR_ID"]; }
        }

        public decimal SS
        {
            get { return (decimal)this["SS"]; }
        }

        public decimal DS
        {
            get { return (decimal)this["DS"]; }
        }

        public decimal SE
        {
            get { return (decimal)this["SE"]; }
        }

        public decimal XBH
        {
            get { return (decimal)this["XBH"]; }
        }

        public decimal TB
        {
            get { return (decimal)this["TB"]; }
        }
    }

    /// <summary>
    /// A member's bonus detail rows, as VIEW_BNS_DETAIL holds them.
    /// </summary>
    [XmlSchemaProvider("GetDataTableSchema")]
    public class VIEW_BNS_DETAILDataTable : DataTable
    {
        public VIEW_BNS_DETAILDataTable()
        {
            TableName = "VIEW_BNS_DETAIL";
            Columns.Add("DISTRIBUTOR_ID", typeof(string));
            Columns.Add("NATION_ID", typeof(string));
            Columns.Add("BONUS_DESC", typeof(string));
            Columns.Add("FROM_ID", typeof(string));
            Columns.Add("AMOUNT", typeof(decimal));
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
