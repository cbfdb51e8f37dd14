/*
 * Feeds fixed hex reply strings to the board-protocol parsers, which write the static GlobalConst
 * fields, and checks the XOR checksum helper on a hex payload.
 */
using Album;
using Album.common;
using Xunit;

namespace Tests
{
    // Album's board protocol: the replies MainWindow.ReceiveData hands to AndriodInteraction,
    // and the XOR byte of the serial frames.
    public class AlbumTests
    {
        [Fact]
        public void BoardReplySetsRemoteAddress()
        {
            GlobalConst.g_remote_ip = "";
            Assert.Equal("127.0.0.1:8080", AndriodInteraction.GetIP_PortFromReceive("AB AB 00 0C C1 46 00 00 01 7F 00 00 01 1F 90"));
            Assert.Equal("127.0.0.1", GlobalConst.g_remote_ip);
            Assert.Equal(8080, GlobalConst.g_remote_port);
            // A short or unrelated reply leaves the address as it was.
            Assert.Equal("", AndriodInteraction.GetIP_PortFromReceive("AB AB 00 0C C1 46 00 00 01 7F"));
            Assert.Equal("", AndriodInteraction.GetIP_PortFromReceive("AB AB 00 07 C1 58 00 00 01 01"));
            Assert.Equal("127.0.0.1", GlobalConst.g_remote_ip);
        }

        [Fact]
        public void BoardReplySetsLocalNetworkFlag()
        {
            AndriodInteraction.GetIsLocalNetWorkFromReceive("AB AB 00 07 C1 58 00 00 01 01 BB CC");
            Assert.True(GlobalConst.isLocalNetWork);
            AndriodInteraction.GetIsLocalNetWorkFromReceive("AB AB 00 07 C1 58 00 00 01 00 BB CC");
            Assert.False(GlobalConst.isLocalNetWork);
            // Set to true first, so the false after a short reply proves the flag is overwritten
            // rather than left unchanged.
            GlobalConst.isLocalNetWork = true;
            AndriodInteraction.GetIsLocalNetWorkFromReceive("AB AB 00 07 C1 58 00 00 01");
            Assert.False(GlobalConst.isLocalNetWork);
        }

        [Fact]
        public void FrameChecksumIsXorOfPayload()
        {
            // 06 ^ C1 = C7, C7 ^ 46 = 81, the zeros change nothing, and 81 ^ 01 = 80.
            Assert.Equal("80", CommonMethods.CalcXOR("06 C1 46 00 00 01"));
            Assert.Null(CommonMethods.CalcXOR("06 ZZ"));
        }
    }
}
