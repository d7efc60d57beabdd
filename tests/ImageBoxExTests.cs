/*
 * Tests for ImageBoxEx that put the control on a visible form through Formulario and check what it
 * paints and where it places the image. Lisa builds single-colour bitmaps, so one pixel read at
 * the centre shows which image is on screen. Pixel renders the control with DrawToBitmap, and
 * GetImagenRect gives the rectangle the image fills. The animation test counts FinTransicion
 * events, waiting with Formulario.Espera, which handles window messages while it polls.
 */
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

        // Color de un punto del control tal como se dibuja
        static Color Pixel(Control control, int x, int y)
        {
            // A new capture is made on every call, so the pixel reflects the current image and
            // border style; the bitmap is disposed once the pixel is read.
            using (var bmp = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
                return bmp.GetPixel(x, y);
            }
        }

        static Color Centro(Control control)
        {
            return Pixel(control, control.Width / 2, control.Height / 2);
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
                // The first image must end its transition within 5 seconds; the extra 300 ms of
                // pumping then checks that no second end event arrives for the same change.
                Assert.True(Formulario.Espera(() => fines == 1, 5000));
                Formulario.Bombea(300);
                Assert.Equal(1, fines);
                Assert.Equal(Color.Red.ToArgb(), Centro(box).ToArgb());

                var azul = Lisa(Color.Blue, 40, 40);
                var verde = Lisa(Color.Lime, 40, 40);
                // Two images are set back to back; the test expects two more ends, so fines
                // reaches 3, and the image asked for during the blue transition is the one kept.
                box.Imagen = azul;
                box.Imagen = verde;
                Assert.True(Formulario.Espera(() => fines == 3, 5000));
                Assert.Same(verde, box.Imagen);
                Assert.Equal(Color.Lime.ToArgb(), Centro(box).ToArgb());
            }
        }

        [Fact]
        public void Muestra_la_imagen_ajustada_centrada_y_con_borde()
        {
            var box = new ImageBoxEx { Width = 200, Height = 100, ForeColor = Color.Blue, BackColor = Color.White };
            using (Formulario.Muestra(box))
            {
                box.Imagen = Lisa(Color.Red, 40, 40);
                // A 40x40 image in a 200x100 box is limited by the height and scales to 100x100,
                // centred horizontally: (200 - 100) / 2 = 50.
                Assert.Equal(new Rectangle(50, 0, 100, 100), box.GetImagenRect());
                Assert.Equal(Color.Red.ToArgb(), Centro(box).ToArgb());
                box.Size = new Size(100, 200);
                // Now the width limits: 100x100 with y = (200 - 100) / 2 = 50.
                Assert.Equal(new Rectangle(0, 50, 100, 100), box.GetImagenRect());

                box.BorderStyle = BorderStyle.FixedSingle;
                // A FixedSingle border is expected in ForeColor at the corner; Fixed3D must give
                // neither ForeColor nor BackColor there.
                Assert.Equal(Color.Blue.ToArgb(), Pixel(box, 0, 0).ToArgb());
                box.BorderStyle = BorderStyle.Fixed3D;
                Assert.NotEqual(Color.Blue.ToArgb(), Pixel(box, 0, 0).ToArgb());
                Assert.NotEqual(Color.White.ToArgb(), Pixel(box, 0, 0).ToArgb());
            }
        }

        [Fact]
        public void El_rectangulo_se_ajusta_a_imagenes_anchas_y_altas_y_al_padding()
        {
            var box = new ImageBoxEx { Width = 200, Height = 100 };
            using (Formulario.Muestra(box))
            {
                box.Imagen = Lisa(Color.Red, 80, 20);
                // 80x20 is limited by the width: scale 200 / 80 = 2.5 gives 200x50 with y = (100 -
                // 50) / 2 = 25.
                Assert.Equal(new Rectangle(0, 25, 200, 50), box.GetImagenRect());
                box.Imagen = Lisa(Color.Red, 160, 100);
                // 160x100 already fits the height, so scale 1 and x = (200 - 160) / 2 = 20.
                Assert.Equal(new Rectangle(20, 0, 160, 100), box.GetImagenRect());
                box.Imagen = Lisa(Color.Red, 20, 80);
                // 20x80 scales by 100 / 80 = 1.25 to 25x100; x = (200 - 25) / 2 = 87.5 is expected
                // as 87.
                Assert.Equal(new Rectangle(87, 0, 25, 100), box.GetImagenRect());

                box.Width = 50;
                box.Imagen = Lisa(Color.Red, 40, 60);
                // 40x60 in a 50x100 box scales by 50 / 40 = 1.25 to 50x75, with y = 12.5 expected
                // as 12.
                Assert.Equal(new Rectangle(0, 12, 50, 75), box.GetImagenRect());
                box.Padding = 10;
                // With Padding 10, GetImagenRect(true) is expected 5 pixels bigger on each side
                // than (0, 12, 50, 75), so it reaches past the box's edges.
                Assert.Equal(new Rectangle(-5, 7, 60, 85), box.GetImagenRect(true));
            }
        }
    }
}
