/*
 * Checks whether a host can be reached, either by an ICMP ping or by a TCP connect that is limited
 * to 500 milliseconds, and resolves a host name to one address. Every method catches any exception
 * and throws a new Exception that keeps only the original message, so callers only ever receive
 * that one exception type.
 */
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 网络相关工具类
    /// </summary>
    public static class NetTool
    {
        /// <summary>
        /// ping指定Ip判断是否通信成功
        /// </summary>
        /// <param name="Ip">指定Ip</param>
        public static bool Ping(string Ip)
        {
            // A null or empty address returns false without sending anything. A reply whose status
            // is not Success also ends in false, at the return below.
            if (string.IsNullOrEmpty(Ip)) { return false; }
            try
            {
                using Ping ping = new Ping();

                PingReply pingReply = ping.Send(Ip);

                if (pingReply.Status == IPStatus.Success)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Telnet服务检测
        /// </summary>
        /// <returns>True:成功,False:失败</returns>
        public static bool Telnet(string Ip, int Port)
        {
            // A port of 0 counts as no port, so the method returns false without trying to
            // connect. Ip must be a literal address, because IPAddress.Parse throws on a host
            // name; GetUrlIp can turn a name into an address first.
            if (string.IsNullOrEmpty(Ip) || Port.Equals(0)) { return false; }
            try
            {
                //根据远程服务器的ip地址和端口号，获得一个终结点
                IPAddress iPAddress = IPAddress.Parse(Ip);
                IPEndPoint point = new IPEndPoint(iPAddress, Port);
                //以终结点、寻址、流的形式、tcp协议，创建套接字对象
                using (Socket sock = new Socket(iPAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    //定义了一个实际的动作，将服务器连上
                    TimeoutCheckerTool check = new TimeoutCheckerTool(delegate
                    {
                        sock.Connect(point);
                    }, delegate
                    {
                        sock.Close();
                    });
                    //等待500毫秒，未超时则返回true，超时则返回false
                    return !check.Wait(500);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 获取URL的Ip地址
        /// </summary>
        public static string GetUrlIp(string Url)
        {
            try
            {
                // Only the first address the resolver returns is used. If the resolver returns no
                // addresses, indexing the empty array throws, and that error is rethrown like any
                // other failure.
                return Dns.GetHostAddresses(Url)[0].ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
