using JALNERO.Network.Netflow.Int;
using Xunit;

namespace NFC.Tests
{
    public class SubnetTests
    {
        [Fact]
        public void Dummy()
        {
            Assert.True(true);
        }
    }
}
