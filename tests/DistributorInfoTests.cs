/*
 * Checks that DistributorInfo returns the seven seeded rt_dis_calc values of a live member as
 * strings, with the numbers 3 and 2 given as "3" and "2".
 */
using beltelio.distributor;
using Xunit;

namespace beltelio.Tests
{
    public class DistributorInfoTests
    {
        [Fact]
        public void DistributorInfo_gives_the_live_members_seven_values()
        {
            BonusServiceTests.Month("delete from ts_realtime.rt_dis_calc where distributor_id='D521'",
                "insert into ts_realtime.rt_dis_calc (distributor_id,distributor_name,xj,xj_rx,sponsor_id,sponsor_name,shop_id) values ('D521','Dana',3,2,'D520','Sam','CN0101')");
            var svc = new DistributorService { userSOAPHeader = Db.Header() };
            Assert.Equal(new[] { "D521", "Dana", "3", "2", "D520", "Sam", "CN0101" }, svc.DistributorInfo("D521", ""));
        }
    }
}
