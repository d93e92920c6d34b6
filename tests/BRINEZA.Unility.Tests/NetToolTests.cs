/*
 * Exercises NetTool's reachability checks against the local machine only: ping, TCP connects to a
 * live and a stopped listener over IPv4 and IPv6, and name resolution.
 */
using System.Net;
using System.Net.Sockets;

namespace BRINEZA.Unility.Tests
{
    public class NetToolTests
    {
        [Fact]
        public void Ping_ReachesLoopback()
        {
            Assert.True(NetTool.Ping("127.0.0.1"));
        }

        [Fact]
        public void Telnet_IsTrueForAListenerAndFalseForAClosedPort()
        {
            // Port 0 lets the OS pick a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int open = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.True(NetTool.Telnet("127.0.0.1", open));
            listener.Stop();

            // The stopped listener's port now refuses the connection.
            Assert.False(NetTool.Telnet("127.0.0.1", open));

            listener = new TcpListener(IPAddress.IPv6Loopback, 0);
            listener.Start();
            Assert.True(NetTool.Telnet("::1", ((IPEndPoint)listener.LocalEndpoint).Port));
            listener.Stop();
        }

        [Fact]
        public void GetUrlIp_ResolvesLocalhost()
        {
            Assert.True(IPAddress.IsLoopback(IPAddress.Parse(NetTool.GetUrlIp("localhost"))));
        }
    }
}
