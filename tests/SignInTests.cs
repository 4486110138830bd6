using Xunit;

namespace beltelio.Tests
{
    public class SignInTests
    {
        /// <summary>The signed-in user passes the header check, a wrong password is refused.</summary>
        [Fact]
        public void HeaderCheckPassesSignedInUserOnly()
        {
            var svc = new ErrorOrder.ErrorOrderService { userSOAPHeader = Db.Header() };
            Assert.NotEqual("error:no permission", svc.CheckUserIsExist("CN9000001"));
            svc.userSOAPHeader = Db.Header("wrong");
            Assert.Equal("error:no permission", svc.CheckUserIsExist("CN9000001"));
        }
    }
}
