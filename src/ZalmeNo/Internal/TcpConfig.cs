/*
 * Plain settings object for a TCP connection: host, port and two compression settings.
 */
namespace ZalmeNo.Internal
{
    public class TcpConfig
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public bool Compression { get; set; }
        public int CompressionFromSize { get; set; }
    }
}
