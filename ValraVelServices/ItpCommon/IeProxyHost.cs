namespace ItpCommon.Bo
{
    /// <summary>
    /// The proxy host that Internet Explorer's settings name. An empty host means none is set.
    /// </summary>
    public class IeProxyHost
    {
        public IeProxyHost()
        {
            Address = string.Empty;
        }

        public IeProxyHost(string host, int port)
        {
            Address = host;
            Port = port;
        }

        public string Address { get; set; }
        public int Port { get; set; }
    }
}
