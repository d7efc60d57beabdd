using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Extended.Tests
{
    public class ImageBoxExTests
    {
        static Bitmap Lisa(Color color, int ancho, int alto)
        {
            var bmp = new Bitmap(ancho, alto);
            using (var g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }

        // Color del centro del control tal como se dibuja
        static Color Centro(Control control)
        {
            using (var bmp = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
                return bmp.GetPixel(control.Width / 2, control.Height / 2);
            }
        }

        [Fact]
        public void Animar_cambia_la_imagen_con_transicion_y_guarda_la_pedida_durante_ella()
        {
            var box = new ImageBoxEx { Width = 200, Height = 100, Animar = true };
            int fines = 0;
            box.FinTransicion += (s, e) => fines++;
            using (Formulario.Muestra(box))
            {
                box.Imagen = Lisa(Color.Red, 40, 40);
                Assert.True(Formulario.Espera(() => fines == 1, 5000));
                Formulario.Bombea(300);
                Assert.Equal(1, fines);
                Assert.Equal(Color.Red.ToArgb(), Centro(box).ToArgb());

                var azul = Lisa(Color.Blue, 40, 40);
                var verde = Lisa(Color.Lime, 40, 40);
                box.Imagen = azul;
                box.Imagen = verde;
                Assert.True(Formulario.Espera(() => fines == 3, 5000));
                Assert.Same(verde, box.Imagen);
                Assert.Equal(Color.Lime.ToArgb(), Centro(box).ToArgb());
            }
        }
    }
}
