using System;
using System.Runtime.InteropServices;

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

    /// <summary>
    /// One entry of the option list, laid out as WinINet's INTERNET_PER_CONN_OPTION: the option
    /// number, then a union of a DWORD, a string pointer and a FILETIME.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InternetPerConnOption
    {
        public int dwOption;
        public InternetPerConnOptionValue Value;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct InternetPerConnOptionValue
    {
        [FieldOffset(0)]
        public int dwValue;
        [FieldOffset(0)]
        public IntPtr pszValue;
        [FieldOffset(0)]
        public System.Runtime.InteropServices.ComTypes.FILETIME ftValue;
    }

    /// <summary>
    /// Laid out as WinINet's INTERNET_PER_CONN_OPTION_LIST; pszConnection zero means the LAN
    /// connection.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InternetPerConnOptionList
    {
        public int dwSize;
        public IntPtr pszConnection;
        public int dwOptionCount;
        public int dwOptionError;
        public IntPtr pOptions;
    }

    /// <summary>
    /// Sets and reads the system proxy through WinINet's per-connection options.
    /// </summary>
    public static class Proxies
    {
        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, InternetOption dwOption, IntPtr lpBuffer, int dwBufferLength);

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetQueryOption(IntPtr hInternet, InternetOption dwOption, IntPtr lpBuffer, ref int lpdwBufferLength);

        /// <summary>
        /// Turns the proxy on; strProxy is host:port.
        /// </summary>
        public static bool SetProxy(string strProxy)
        {
            InternetPerConnOption[] options = new InternetPerConnOption[2];
            options[0].dwOption = (int)PerConnOption.INTERNET_PER_CONN_FLAGS;
            options[0].Value.dwValue = (int)(PerConnFlags.PROXY_TYPE_DIRECT | PerConnFlags.PROXY_TYPE_PROXY);
            options[1].dwOption = (int)PerConnOption.INTERNET_PER_CONN_PROXY_SERVER;
            options[1].Value.pszValue = Marshal.StringToHGlobalUni(strProxy);

            bool result = callOptions(options, true);
            Marshal.FreeHGlobal(options[1].Value.pszValue);
            return result;
        }

        /// <summary>
        /// Turns the proxy off; the proxy server stays stored as it was.
        /// </summary>
        public static bool UnsetProxy()
        {
            InternetPerConnOption[] options = new InternetPerConnOption[1];
            options[0].dwOption = (int)PerConnOption.INTERNET_PER_CONN_FLAGS;
            options[0].Value.dwValue = (int)PerConnFlags.PROXY_TYPE_DIRECT;

            return callOptions(options, true);
        }

        /// <summary>
        /// 1 when a proxy is on, 0 when not (or when it cannot be read).
        /// </summary>
        public static int GetProxyStatus()
        {
            InternetPerConnOption[] options = new InternetPerConnOption[1];
            options[0].dwOption = (int)PerConnOption.INTERNET_PER_CONN_FLAGS;

            if (!callOptions(options, false)) return 0;
            return (options[0].Value.dwValue & (int)PerConnFlags.PROXY_TYPE_PROXY) != 0 ? 1 : 0;
        }

        /// <summary>
        /// The proxy server now set, or "" when none is set or it cannot be read.
        /// </summary>
        public static string GetProxyName()
        {
            InternetPerConnOption[] options = new InternetPerConnOption[1];
            options[0].dwOption = (int)PerConnOption.INTERNET_PER_CONN_PROXY_SERVER;

            if (!callOptions(options, false) || options[0].Value.pszValue == IntPtr.Zero) return "";

            // WinINet allocates the string; the caller frees it.
            string name = Marshal.PtrToStringUni(options[0].Value.pszValue);
            Marshal.FreeHGlobal(options[0].Value.pszValue);
            return name;
        }

        /// <summary>
        /// Hands the options to InternetSetOption (isSet) or InternetQueryOption; a query writes
        /// the values it reads back into options.
        /// </summary>
        private static bool callOptions(InternetPerConnOption[] options, bool isSet)
        {
            int optSize = Marshal.SizeOf(typeof(InternetPerConnOption));
            IntPtr optionsPtr = Marshal.AllocCoTaskMem(optSize * options.Length);
            for (int i = 0; i < options.Length; i++)
            {
                Marshal.StructureToPtr(options[i], new IntPtr(optionsPtr.ToInt64() + i * optSize), false);
            }

            InternetPerConnOptionList list = new InternetPerConnOptionList();
            list.dwSize = Marshal.SizeOf(typeof(InternetPerConnOptionList));
            list.pszConnection = IntPtr.Zero;
            list.dwOptionCount = options.Length;
            list.dwOptionError = 0;
            list.pOptions = optionsPtr;

            IntPtr listPtr = Marshal.AllocCoTaskMem(list.dwSize);
            Marshal.StructureToPtr(list, listPtr, false);

            int size = list.dwSize;
            bool result;
            if (isSet) result = InternetSetOption(IntPtr.Zero, InternetOption.INTERNET_OPTION_PER_CONNECTION_OPTION, listPtr, size);
            else result = InternetQueryOption(IntPtr.Zero, InternetOption.INTERNET_OPTION_PER_CONNECTION_OPTION, listPtr, ref size);

            if (result && !isSet)
            {
                for (int i = 0; i < options.Length; i++)
                {
                    options[i] = (InternetPerConnOption)Marshal.PtrToStructure(new IntPtr(optionsPtr.ToInt64() + i * optSize), typeof(InternetPerConnOption));
                }
            }

            Marshal.FreeCoTaskMem(listPtr);
            Marshal.FreeCoTaskMem(optionsPtr);
            return result;
        }
    }
}
