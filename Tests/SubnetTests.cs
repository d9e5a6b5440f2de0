/*
 * Checks dfSubnetParser's range, mask and membership results for a /26 and a /32, and that
 * dfNetObject stores a network by its network and broadcast bounds.
 */
using Gallalin.NFC.Types;
using JALNERO.Network.Netflow.Int;
using Xunit;

namespace NFC.Tests
{
    public class SubnetTests
    {
        [Fact]
        public void NetworkObjectTakesItsBoundsFromTheParsedSubnet()
        {
            // 77 lies in the 64-address block 64..127, so usable hosts run 65..126, 62 of them,
            // and the wildcard mask is 63.
            dfSubnetRange r = dfSubnetParser.GetIPAddressRange("192.168.10.77/26");
            Assert.Equal("192.168.10.65", r.StartIP);
            Assert.Equal("192.168.10.126", r.EndIP);
            Assert.Equal("255.255.255.192", r.Mask);
            Assert.Equal("0.0.0.63", r.MaskCisco);
            Assert.Equal(62u, r.UsableIPCount);

            // the types store a network as its network..broadcast bounds (dfNetObjectList.cs)
            dfNetObject net = new dfNetObject("10", "lan", "", true, "192.168.10.77", 26);
            Assert.Equal("192.168.10.64", net.ipv4);
            Assert.Equal("192.168.10.127", net.ipv4end);
            // 192×2^24 + 168×2^16 + 10×256 + 64 = 3232238144; the end adds 63.
            Assert.Equal(3232238144u, net.iipv4);
            Assert.Equal(3232238207u, net.iipv4end);

            // Membership includes the network and broadcast addresses themselves.
            Assert.True(dfSubnetParser.IPinNetwork("192.168.10.77/26", "192.168.10.64"));
            Assert.True(dfSubnetParser.IPinNetwork("192.168.10.77/26", "192.168.10.127"));
            Assert.False(dfSubnetParser.IPinNetwork("192.168.10.77/26", "192.168.10.128"));
        }

        [Fact]
        public void HostRouteHoldsOnlyItsOwnAddress()
        {
            // /32 takes the branch that avoids a shift by 32
            Assert.Equal("255.255.255.255", dfSubnetParser.GetIPAddressRange("10.1.2.3/32").Mask);
            Assert.True(dfSubnetParser.IPinNetwork("10.1.2.3/32", "10.1.2.3"));
            Assert.False(dfSubnetParser.IPinNetwork("10.1.2.3/32", "10.1.2.4"));
            // Without a /prefix the check gives false even for the identical address.
            Assert.False(dfSubnetParser.IPinNetwork("10.1.2.3", "10.1.2.3"));
        }
    }
}
