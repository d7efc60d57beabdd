using Xunit;

namespace Extended.Tests
{
    public class IpAddressExTests
    {
        [Fact]
        public void SetIP_y_GetIP()
        {
            var ip = new IpAddressEx();
            using (var form = Formulario.Muestra(ip))
            {
                Assert.True(ip.SetIP("192.168.1.20"));
                Assert.Equal("192.168.1.20", ip.GetIP());
                Assert.Equal("168", ip.GetIP(1));
                Assert.Equal(20, ip.GetIPnum(3));
            }
        }
    }
}
