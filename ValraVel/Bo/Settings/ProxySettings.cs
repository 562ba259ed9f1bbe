/*
 * ProxyHost holds an address and a port, which defaults to 8080. It renders them as "address:port"
 * text or as an http Uri. ProxySettings chooses a proxy mode and turns it into an IWebProxy
 * through ToWebProxy. Its Clone copies the host as well, so editing the copy leaves the original
 * untouched.
 */
using System;
using System.Net;
using System.Xml.Serialization;
using ValraVel.Constants;

namespace ValraVel.Bo.Settings
{
    [Serializable]
    public class ProxyHost
    {
        public ProxyHost()
        {
            // Used when no port is configured.
            Port = 8080;
        }

        string _address;
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
            }
        }

        public Int32 Port { get; set; }

        /// <summary>
        /// For Address "proxy" and Port 3128 this gives "proxy:3128". With a null Address it gives
        /// ":3128".
        /// </summary>
        public String WebAddress
        {
            get
            {
                // Print out even of one of values is null
                return String.Format( "{0}:{1}", Address, Port );
            }
        }

        public ProxyHost Clone()
        {
            return new ProxyHost { Address = Address, Port = Port };
        }

        public Uri Uri
        {
            get
            {
                return new UriBuilder( Uri.UriSchemeHttp, Address, Port ).Uri;
            }
        }
    }

    [Serializable]
    public class ProxySettings
    {
        public ProxySettings()
        {
            ProxyType = ProxyType.NoProxy;

            Host = new ProxyHost();
        }

        public ProxyHost Host { get; set; }

        public ProxyType ProxyType { get; set; }

        public Boolean UseAuthentication { get; set; }

        // Auth, credentials
        public String Username { get; set; }
        public String Password { get; set; }

        public IWebProxy ToWebProxy()
        {
            // NoProxy returns null instead of a proxy object.
            if ( ProxyType == ProxyType.NoProxy )
                return null;

            // IeProxy uses the system proxy and ignores Host and all credential settings.
            if ( ProxyType == ProxyType.IeProxy )
                return WebRequest.GetSystemWebProxy();

            // Any other mode starts from the current user's default credentials.
            ICredentials credentials = CredentialCache.DefaultCredentials;

            // Username and Password are used only for a Custom proxy with UseAuthentication set.
            // In every other case the default credentials stay.
            if ( ProxyType == ProxyType.Custom && UseAuthentication == true )
                credentials = new NetworkCredential( Username, Password );

            // Local addresses are not bypassed and no bypass list is given. A null Host throws
            // NullReferenceException here.
            return new WebProxy( Host.WebAddress, false, null, credentials );
        }

        public ProxySettings Clone()
        {
            // A null Host becomes a new ProxyHost in the copy, so the clone always has a host and
            // port 8080 in that case.
            return new ProxySettings { Host = Host == null ? new ProxyHost() : Host.Clone() , ProxyType = ProxyType, UseAuthentication = UseAuthentication, Username = Username, Password = Password };
        }
    }
}
