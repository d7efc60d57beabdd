/*
 * Tests for MarqueeEx that compare captures of the drawn control and read its private state by
 * reflection: m_textoActual for the text being drawn, and the Porcentaje field of the object in
 * m_controlMovimiento for the progress of its scrolling. Timings depend on Formulario.Bombea and
 * Espera handling window messages while they wait. The tests cover scrolling only when the text is
 * wider than the control, a steady pace after switching texts, and the order, duration and
 * cancelling of temporary texts.
 */
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Extended.Tests
{
    public class MarqueeExTests
    {
        static Bitmap Captura(Control control)
        {
            var bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
            return bmp;
        }

        static bool Iguales(Bitmap a, Bitmap b)
        {
            // Compares pixel by pixel and takes the size from the first bitmap; captures of the
            // same control have the same size.
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }

        // Texto que el control dibuja en este momento
        static string TextoActual(MarqueeEx marquesina)
        {
            // The field is read by name at run time, so renaming it breaks the test only when it
            // runs.
            return (string)typeof(MarqueeEx).GetField("m_textoActual", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(marquesina);
        }

        [Fact]
        public void Un_texto_mas_ancho_se_desplaza_y_uno_que_cabe_esta_quieto()
        {
            var ancho = new MarqueeEx { Width = 100, Height = 20 };
            var corto = new MarqueeEx { Width = 100, Height = 20, Top = 30 };
            int pintadosAncho = 0, pintadosCorto = 0;
            ancho.Paint += (s, e) => pintadosAncho++;
            corto.Paint += (s, e) => pintadosCorto++;
            using (Formulario.Muestra(ancho, corto))
            {
                ancho.TextoMarquesina = "Un texto bastante más ancho que la marquesina";
                corto.TextoMarquesina = "Cabe";
                Formulario.Bombea(300);
                Bitmap anchoAntes = Captura(ancho), cortoAntes = Captura(corto);
                int pintadosAntes = pintadosAncho, cortoPintados = pintadosCorto;

                Formulario.Bombea(500);
                // Within 500 ms the wide text must repaint at least three times and change its
                // look, while the text that fits gets no repaint and looks the same.
                Assert.True(pintadosAncho >= pintadosAntes + 3);
                Assert.False(Iguales(anchoAntes, Captura(ancho)));
                Assert.Equal(cortoPintados, pintadosCorto);
                Assert.True(Iguales(cortoAntes, Captura(corto)));
            }
        }

        static int Porcentaje(MarqueeEx marquesina)
        {
            object control = typeof(MarqueeEx).GetField("m_controlMovimiento", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(marquesina);
            // Porcentaje is looked up on the runtime type of the object the field holds.
            return (int)control.GetType().GetField("Porcentaje").GetValue(control);
        }

        [Fact]
        public void Un_texto_largo_puesto_justo_tras_uno_corto_no_se_desplaza_mas_deprisa()
        {
            const string largo = "Un texto bastante más ancho que la marquesina";
            var marquesina = new MarqueeEx { Width = 100, Height = 20, TiempoMarquesina = 99 };
            using (Formulario.Muestra(marquesina))
            {
                marquesina.TextoMarquesina = largo;
                // Justo cuando el hilo da un paso y se pone a esperar el siguiente
                int paso = Porcentaje(marquesina);
                // Waits, for up to 1 second, for the value to change, so the texts are switched
                // just after a step.
                SpinWait.SpinUntil(() => Porcentaje(marquesina) != paso, 1000);
                // Setting a text that fits and then the long one again while the thread waits for
                // its next step.
                marquesina.TextoMarquesina = "Cabe";
                marquesina.TextoMarquesina = largo;

                int antes = Porcentaje(marquesina);
                Formulario.Bombea(1000);
                // Over one second the percentage must grow by 5 to 14, which bounds how many steps
                // were taken.
                Assert.InRange(Porcentaje(marquesina) - antes, 5, 14);
            }
        }

        [Fact]
        public void Los_textos_temporales_se_muestran_en_orden_y_luego_el_principal()
        {
            var marquesina = new MarqueeEx { Width = 200, Height = 20, TextoMarquesina = "Principal" };
            using (Formulario.Muestra(marquesina))
            {
                var reloj = Stopwatch.StartNew();
                marquesina.NuevoTextoTemporal("Uno", 1);
                // The second temporary text is queued behind the first, which is shown at once.
                marquesina.NuevoTextoTemporal("Dos", 1);
                Assert.Equal("Uno", TextoActual(marquesina));
                Assert.True(Formulario.Espera(() => TextoActual(marquesina) != "Uno", 3000));
                // "Uno" is expected to have stayed for about its 1 second, allowing 100 ms of
                // slack.
                Assert.True(reloj.ElapsedMilliseconds >= 900);
                Assert.Equal("Dos", TextoActual(marquesina));
                Assert.True(Formulario.Espera(() => TextoActual(marquesina) != "Dos", 3000));
                Assert.Equal("Principal", TextoActual(marquesina));

                marquesina.NuevoTextoTemporal("Largo", 30);
                Assert.Equal("Largo", TextoActual(marquesina));
                // Cancelling during a 30-second text returns to the main text within the call.
                marquesina.CancelaTextoTemporal();
                Assert.Equal("Principal", TextoActual(marquesina));

                // Cancelado uno que aún cuenta, el siguiente dura sus segundos enteros
                marquesina.NuevoTextoTemporal("Tres", 3);
                marquesina.NuevoTextoTemporal("Cuatro", 2);
                // "Tres" is cancelled after 1.5 of its 3 seconds, so "Cuatro" starts then.
                Formulario.Bombea(1500);
                marquesina.CancelaTextoTemporal();
                Assert.Equal("Cuatro", TextoActual(marquesina));
                // After 1.5 more seconds "Cuatro" must still show, so its 2 seconds count from
                // when it started rather than from when it was queued.
                Formulario.Bombea(1500);
                Assert.Equal("Cuatro", TextoActual(marquesina));
            }
        }
    }
}
