/*
 * Checks that SetProxy turns the proxy on with the given address, that a second call replaces it,
 * and that UnsetProxy turns it off, with status 1 for on and 0 for off.
 */
using Xunit;

namespace IEProxySwitch.Tests
{
    /// <summary>
    /// Through Proxies and the WinINet stand-in in stubs/wininet.
    /// </summary>
    public class switchTests
    {
        [Fact]
        public void setProxyTurnsItOnAndUnsetTurnsItOff()
        {
            Assert.True(Proxies.SetProxy("10.0.0.1:3128"));
            Assert.Equal(1, Proxies.GetProxyStatus());
            Assert.Equal("10.0.0.1:3128", Proxies.GetProxyName());

            Proxies.SetProxy("10.0.0.2:8080");
            Assert.Equal(1, Proxies.GetProxyStatus());
            Assert.Equal("10.0.0.2:8080", Proxies.GetProxyName());

            Assert.True(Proxies.UnsetProxy());
            Assert.Equal(0, Proxies.GetProxyStatus());
        }
    }
}
