/*
 * Tests OrderServices, which is built here without a SOAP header. InsertTemp records a payment
 * only while a period is open for today. For a large amount it adds a gift sales order, and for a
 * foreign nation an abroad sales order. CheckState_ByPaymentSerial and GetDistributorInfo_ByCode
 * are checked for found, empty and unknown cases.
 */
using System.Data;
using beltelio.VELTENIX;
using Xunit;

namespace beltelio.Tests
{
    public class OrderServicesTests
    {
        private static string Insert(string serial, string dis, string price, string nation)
        {
            // Only the serial, member, price and nation vary. The member's name and ID number are
            // made from its code, and the price is passed twice.
            return new OrderServices().InsertTemp(serial, "P1", "Tea", price, "10", "8", dis, "N" + dis, "VT100", "ID" + dis,
                price, "13800000000", "Cup", nation);
        }

        private static DataTable Rows(string table, string serial)
        {
            return Db.Table("select * from veltenix_zx." + table + " where payment_serial='" + serial + "'");
        }

        private static void Member(string id, string name)
        {
            Db.Exec("delete from ts_global.ts_global_dis_infmaster where distributor_id='" + id + "'",
                "insert into ts_global.ts_global_dis_infmaster (distributor_id,distributor_name,shop_id) values ('" + id + "','" + name + "','CN0101')");
        }

        [Fact]
        public void InsertTemp_RecordsPaymentGiftAndAbroadOrder()
        {
            // No CN001 period is left, so the first insert has no open period. The month's sales
            // rows are cleared, VT002 and VT003 are not members, and JP is given the nation code
            // 81.
            Db.Exec("delete from veltenix_zx.base_payment_detail where payment_serial like 'VTP%'",
                "delete from veltenix_zx.base_sales_master where payment_serial like 'VTP%' or cur_yearmonth='202612'",
                "delete from dsys_extra.ds_period where org_id='CN001'",
                "delete from ts_global.ts_global_dis_infmaster where distributor_id in ('VT002','VT003')",
                "delete from ts_global.ts_global_dis_calinformation where distributor_id='VT001'",
                "insert into ts_global.ts_global_dis_calinformation (distributor_id,xj,shop_id) values ('VT001',8,'CN0101')",
                "delete from ts_global.ts_global_sys_nation where nation_id='JP'",
                "insert into ts_global.ts_global_sys_nation values (81,'JP')");
            Member("VT001", "Known");

            // With no open period the reply starts with "Error:" and no payment row is written.
            Assert.StartsWith("Error:", Insert("VTP0", "VT001", "100", "CN"));
            Assert.Equal(0, Rows("base_payment_detail", "VTP0").Rows.Count);

            // a period that begins and ends today is open today
            Db.Exec("insert into dsys_extra.ds_period values ('202612','CN001',1,curdate(),curdate())");
            // A plain 100 payment is stored unused, under the open period 202612, and creates no
            // sales row.
            Assert.Equal("1", Insert("VTP1", "VT001", "100", "CN"));
            DataRow pay = Rows("base_payment_detail", "VTP1").Rows[0];
            Assert.Equal("VT001", pay["DISTRIBUTOR_ID"]);
            Assert.Equal("202612", pay["INSERT_PERIOD"]);
            Assert.Equal("0", pay["IS_USED"]);
            Assert.Equal(0, Rows("base_sales_master", "VTP1").Rows.Count);

            // VT002 is not a member. The 60000 payment is flagged as sent with a gift, and a type
            // 2 sales row goes to shop CN000000.
            Assert.Equal("1", Insert("VTP2", "VT002", "60000", "CN"));
            Assert.Equal("1", Rows("base_payment_detail", "VTP2").Rows[0]["IS_SENTPRESENT"].ToString());
            DataRow gift = Rows("base_sales_master", "VTP2").Rows[0];
            Assert.Equal("2", gift["TYPEID"].ToString());
            Assert.Equal("CN000000", gift["SHOP_ID"]);
            // With the month's sales rows cleared, the new order number is expected to end in
            // 0001.
            Assert.EndsWith("0001", (string)gift["ORDER_ID"]);

            // A JP payment is marked 3. Its sales row is type 3, with the nation code 81 in GJ and
            // the shop JP000000.
            Assert.Equal("1", Insert("VTP3", "VT003", "1000", "JP"));
            Assert.Equal("3", Rows("base_payment_detail", "VTP3").Rows[0]["IS_USED"]);
            DataRow abroad = Rows("base_sales_master", "VTP3").Rows[0];
            Assert.Equal("81", abroad["GJ"]);
            Assert.Equal("JP000000", abroad["SHOP_ID"]);
            Assert.Equal("3", abroad["TYPEID"].ToString());
        }

        [Fact]
        public void CheckState_ByPaymentSerial_GivesSalesRowsEmptyOrNull()
        {
            // VTS1 has a payment and a sales row, VTS2 only a payment, and VTS9 nothing, so the
            // three lookups differ.
            Db.Exec("delete from veltenix_zx.base_payment_detail where payment_serial like 'VTS%'",
                "delete from veltenix_zx.base_sales_master where payment_serial like 'VTS%'",
                "insert into veltenix_zx.base_payment_detail (oid,payment_serial) values (veltenix_zx.seq_base_payment_detail.nextval,'VTS1')",
                "insert into veltenix_zx.base_payment_detail (oid,payment_serial) values (veltenix_zx.seq_base_payment_detail.nextval,'VTS2')",
                "insert into veltenix_zx.base_sales_master (oid,payment_serial,distributor_id) values (veltenix_zx.seq_base_sales_master.nextval,'VTS1','VT001')");
            var svc = new OrderServices();

            DataTable sales = svc.CheckState_ByPaymentSerial("VTS1");
            Assert.Equal("VT001", sales.Rows[0]["distributor_id"]);
            Assert.Equal(0, svc.CheckState_ByPaymentSerial("VTS2").Rows.Count);
            // An unknown serial gives null, while a payment with no sales gives an empty table.
            Assert.Null(svc.CheckState_ByPaymentSerial("VTS9"));
        }

        [Fact]
        public void GetDistributorInfo_ByCode_FromCrmOrTsGlobal()
        {
            Db.Exec("delete from datatalk_cn.distrobutor_ex where interfno='VT010'",
                "insert into datatalk_cn.distrobutor_ex (custno,interfno,custname,mobile,parentmrid) values ('C10','VT010','Crm','13900000010','X')");
            Member("VT010", "Global");
            Member("VT011", "Only");
            var svc = new OrderServices();

            // The mobile number is found through the CRM row. The name "Global" and the shop come
            // from ts_global, with "0" in the third column.
            DataRow crm = svc.GetDistributorInfo_ByCode("13900000010").Rows[0];
            Assert.Equal(new object[] { "VT010", "Global", "0", "CN0101" }, new[] { crm[0], crm[1], crm[2], crm[3] });
            Assert.Equal("13900000010", crm["MOBILE"]);
            // VT011 has no CRM row and is found by its code in ts_global alone.
            DataRow global = svc.GetDistributorInfo_ByCode("VT011").Rows[0];
            Assert.Equal(new object[] { "VT011", "Only", "CN0101" }, new[] { global[0], global[1], global[3] });
            DataTable none = svc.GetDistributorInfo_ByCode("VT999");
            // An unknown code gives an empty table named disinfo, not null.
            Assert.Equal("disinfo", none.TableName);
            Assert.Equal(0, none.Rows.Count);
        }
    }
}
