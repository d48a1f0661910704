/*
 * Checks BO's constructors. The two-argument form leaves Secured false and the token-service
 * fields null, while the four- and six-argument forms set Secured. Assigning null to Server or
 * StsPort keeps the earlier value.
 */
using Common;
using Xunit;

namespace Common.Tests
{
    public class BOTests
    {
        [Fact]
        public void ConstructorsSetSecuredAndNullKeepsLastValue()
        {
            BO plain = new BO("srv", "8080");
            Assert.False(plain.Secured);
            Assert.Null(plain.StsServer);
            Assert.Null(plain.StsPort);

            Assert.True(new BO("srv", "8080", "sts", "9443").Secured);

            BO full = new BO("srv", "8080", "sts", "9443", "svc", "a;b");
            Assert.True(full.Secured);
            Assert.Equal("svc", full.ServiceName);
            Assert.Equal("a;b", full.ServiceList);

            full.Server = null;
            full.StsPort = null;
            Assert.Equal("srv", full.Server);
            Assert.Equal("9443", full.StsPort);
        }
    }
}
