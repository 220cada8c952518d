using System;

namespace IEProxySwitch
{
    public enum InternetOption : uint
    {
        /// <summary>
        /// WinINet option numbers passed to InternetSetOption; values must stay as defined by
        /// WinINet.
        /// </summary>
        INTERNET_OPTION_PER_CONNECTION_OPTION = 75
    }

    /// <summary>
    /// Bits may be combined, e.g. PROXY_TYPE_DIRECT | PROXY_TYPE_PROXY.
    /// </summary>
    [Flags]
    public enum PerConnFlags
    {
        PROXY_TYPE_DIRECT = 0x00000001,   // direct to net
        PROXY_TYPE_PROXY = 0x00000002,   // via named proxy
        PROXY_TYPE_AUTO_PROXY_URL = 0x00000004,   // autoproxy URL
        PROXY_TYPE_AUTO_DETECT = 0x00000008,   // use autoproxy detection
    }

    public enum PerConnOption
    {
        INTERNET_PER_CONN_FLAGS = 1,
        INTERNET_PER_CONN_PROXY_SERVER = 2,
        INTERNET_PER_CONN_PROXY_BYPASS = 3,
        INTERNET_PER_CONN_AUTOCONFIG_URL = 4,
    }
}
