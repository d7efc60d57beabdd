/*
 * Tests for MacAddressEx, done the same way as those of the address control: typing into its named
 * inner boxes through Formulario and checking SetMAC, GetMAC and GetMACnum.
 */
using System.Windows.Forms;
using Xunit;

namespace Extended.Tests
{
    public class MacAddressExTests
    {
        [Fact]
        public void Escribir_y_dar_una_MAC()
        {
            var mac = new MacAddressEx();
            using (var form = Formulario.Muestra(mac))
            {
                TextBox caja1 = Formulario.Caja(mac, "_macBox1"), caja2 = Formulario.Caja(mac, "_macBox2");
                TextBox caja3 = Formulario.Caja(mac, "_macBox3");
                caja1.Focus();
                caja1.SelectAll();
                // "g" and ":" are expected to be left out, letters are shown in upper case, and
                // two digits move focus to the next box.
                Formulario.Teclea(caja1, "0g:a");
                Assert.Equal("0A", caja1.Text);
                Assert.True(caja2.Focused);
                // A single digit followed by a period moves on; the box is later read as "0B",
                // padded to two digits.
                Formulario.Teclea(caja2, "b.");
                Assert.True(caja3.Focused);
                // Shift with Space in KeyUp is expected to move focus back one box.
                Formulario.Suelta(caja3, Keys.Space | Keys.Shift);
                Assert.True(caja2.Focused);
                // Focus is moved away before reading; boxes never typed in give "00".
                caja1.Focus();
                Assert.Equal("0A:0B:00:00:00:00", mac.GetMAC());

                Assert.True(mac.SetMAC("00:1A:2B:3C:4D:5E"));
                Assert.Equal("00:1A:2B:3C:4D:5E", mac.GetMAC());
                Assert.Equal("2B", mac.GetMAC(2));
                // GetMACnum returns the byte value, 0x5E = 94.
                Assert.Equal(0x5E, mac.GetMACnum(5));
            }
        }

        [Fact]
        public void SetMAC_acepta_tres_separadores_y_rechaza_lo_que_no_son_seis_hexadecimales()
        {
            var mac = new MacAddressEx();
            using (var form = Formulario.Muestra(mac))
            {
                // Hyphens, dots and colons are accepted mixed in one string; the output uses
                // colons and upper case.
                Assert.True(mac.SetMAC("a0-b1.c2:d3-e4.f5"));
                Assert.Equal("A0:B1:C2:D3:E4:F5", mac.GetMAC());
                Assert.False(mac.SetMAC("00:1A:2G:3C:4D:5E"));
                Assert.False(mac.SetMAC("00:1A:2B:3C:4D"));
                Assert.Equal("A0:B1:C2:D3:E4:F5", mac.GetMAC());
                Assert.Null(mac.GetMAC(6));
                // Byte indexes go from 0 to 5, so 6 gives null and -1.
                Assert.Equal(-1, mac.GetMACnum(6));
            }
        }
    }
}
