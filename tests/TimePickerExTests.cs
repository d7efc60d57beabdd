/*
 * Tests for TimePickerEx that work directly on its inner members: the hour, minute and second
 * boxes, the selector panel with its slider and end label, and OnMouseHoverSelector. These members
 * must therefore stay reachable from the test assembly. The tests cover setting and reading the
 * time, limits on typed input, and the slider that opens for the focused box and writes its value
 * there.
 */
using System;
using Xunit;

namespace Extended.Tests
{
    public class TimePickerExTests
    {
        [Fact]
        public void Da_y_toma_la_hora()
        {
            var hora = new TimePickerEx();
            using (var form = Formulario.Muestra(hora))
            {
                hora.SetDateTime(9, 5, 7);
                // The hour is written with two digits.
                Assert.Equal("09", hora._tBoxHoras.Text);
                Assert.Equal(new TimeSpan(9, 5, 7), hora.Value);
                Assert.Equal(5, hora.Minuto);
                // GetDateTime joins today's date to the time.
                Assert.Equal(DateTime.Today.Add(new TimeSpan(9, 5, 7)), hora.GetDateTime());

                // 24 is out of range, so the earlier time is expected to stay.
                hora.SetDateTime(24, 0, 0);
                Assert.Equal(new TimeSpan(9, 5, 7), hora.Value);

                // Only the time of day is taken; the date is ignored.
                hora.SetDateTime(new DateTime(2026, 1, 1, 23, 59, 58));
                Assert.Equal(23, hora.Hora);
                Assert.Equal(58, hora.Segundo);
                Assert.Equal("59", hora._tBoxMinutos.Text);
            }
        }

        [Fact]
        public void Lo_escrito_se_limita_y_al_salir_se_reescribe_con_dos_cifras()
        {
            var hora = new TimePickerEx();
            int cambios = 0;
            hora.ValueChanged += (s, e) => cambios++;
            using (var form = Formulario.Muestra(hora))
            {
                hora._tBoxMinutos.Focus();
                hora._tBoxMinutos.SelectAll();
                // "x" is rejected, and 75 is above 59, so the box is expected to show 59 while
                // typing.
                Formulario.Teclea(hora._tBoxMinutos, "7x5");
                Assert.Equal("59", hora._tBoxMinutos.Text);

                hora._tBoxHoras.Focus();
                hora._tBoxHoras.SelectAll();
                Formulario.Teclea(hora._tBoxHoras, "7");
                // The counter is reset here so that only changes raised when leaving the hour box
                // are counted.
                cambios = 0;
                hora._tBoxSegundos.Focus();
                Assert.True(cambios > 0);
                Assert.Equal("07", hora._tBoxHoras.Text);
                // Minutes keep the 59 typed earlier; seconds were never set and read 0.
                Assert.Equal(new TimeSpan(7, 59, 0), hora.Value);
            }
        }

        [Fact]
        public void El_selector_de_cada_caja_escribe_su_valor()
        {
            var hora = new TimePickerEx { Top = 60 };
            int cambios = 0;
            hora.ValueChanged += (s, e) => cambios++;
            using (var form = Formulario.Muestra(hora))
            {
                hora._tBoxMinutos.Focus();
                // The slider opens for the focused box with that box's range: 59 for minutes, and
                // 23 for hours below.
                Assert.True(hora._panelSelector.Visible);
                Assert.Equal(59, hora._trackSelector.Maximum);

                hora._tBoxHoras.Focus();
                Assert.True(hora._panelSelector.Visible);
                Assert.Equal(23, hora._trackSelector.Maximum);
                Assert.Equal("23", hora._lbFinSelector.Text);

                cambios = 0;
                // Moving the slider writes the padded value into the hour box and raises
                // ValueChanged exactly once.
                hora._trackSelector.Value = 5;
                Assert.Equal("05", hora._tBoxHoras.Text);
                Assert.Equal(1, cambios);
                Assert.Equal(5, hora.Hora);

                // Con el puntero sobre el selector no se oculta: pasar a otra caja no escribe su valor en esta
                hora.OnMouseHoverSelector();
                hora._tBoxMinutos.Focus();
                // The range switches to the minutes box, yet the value stays 5:00:00, so the
                // minutes keep 0.
                Assert.Equal(59, hora._trackSelector.Maximum);
                Assert.Equal(new TimeSpan(5, 0, 0), hora.Value);
            }
        }
    }
}
