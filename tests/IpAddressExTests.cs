/*
 * Tests for IpAddressEx, both through SetIP, GetIP and GetIPnum and by typing into its four inner
 * boxes, found by name with Formulario.Caja. Formulario.Teclea raises KeyPress and KeyUp by
 * reflection, so the rejections and focus moves checked here come from the control's own key
 * handlers.
 */
using System.Windows.Forms;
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
                // Octet indexes count from 0: index 1 is the second octet, 168.
                Assert.Equal("168", ip.GetIP(1));
                Assert.Equal(20, ip.GetIPnum(3));
            }
        }

        [Fact]
        public void Escribir_pasa_de_caja_rechaza_lo_que_no_es_digito_y_ajusta_a_255()
        {
            var ip = new IpAddressEx();
            int cambios = 0;
            ip.ValueChanged += (s, e) => cambios++;
            using (var form = Formulario.Muestra(ip))
            {
                TextBox caja1 = Formulario.Caja(ip, "_ipBox1"), caja2 = Formulario.Caja(ip, "_ipBox2");
                TextBox caja3 = Formulario.Caja(ip, "_ipBox3"), caja4 = Formulario.Caja(ip, "_ipBox4");
                caja1.Focus();
                caja1.SelectAll();
                // The letter and the space are expected to be rejected; after the third digit,
                // focus moves to the next box and ValueChanged is raised once.
                Formulario.Teclea(caja1, "1a9 2");
                Assert.Equal("192", caja1.Text);
                Assert.True(caja2.Focused);
                Assert.Equal(1, cambios);

                // A period after "16" moves on to the third box; Shift with the period key in
                // KeyUp moves back.
                Formulario.Teclea(caja2, "16.");
                Assert.True(caja3.Focused);
                Formulario.Suelta(caja3, Keys.OemPeriod | Keys.Shift);
                Assert.True(caja2.Focused);

                caja4.Focus();
                caja4.SelectAll();
                // While typing, 300 stays as written; it is limited to 255 only when the box loses
                // focus.
                Formulario.Teclea(caja4, "300");
                Assert.Equal("300", caja4.Text);
                caja1.Focus();
                Assert.Equal("255", caja4.Text);
                // The third box was never typed in and reads 0.
                Assert.Equal("192.16.0.255", ip.GetIP());
            }
        }

        [Fact]
        public void SetIP_rechaza_lo_que_no_son_cuatro_numeros_de_0_a_255()
        {
            var ip = new IpAddressEx();
            using (var form = Formulario.Muestra(ip))
            {
                Assert.True(ip.SetIP("10.0.0.1"));
                // Each malformed address returns false and leaves the last good one, as checked
                // after the three calls.
                Assert.False(ip.SetIP("10.0.1"));
                Assert.False(ip.SetIP("10.0.0.256"));
                Assert.False(ip.SetIP("10.0.x.1"));
                Assert.Equal("10.0.0.1", ip.GetIP());
                // An index outside 0 to 3 gives null as text and -1 as number.
                Assert.Null(ip.GetIP(4));
                Assert.Equal(-1, ip.GetIPnum(-1));
            }
        }
    }
}
