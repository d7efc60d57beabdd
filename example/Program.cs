/*
 * Builds a 640 by 420 demonstration window, places the library's custom controls on it with sample
 * values, and runs it. Images come from the first two command-line paths when both are given;
 * otherwise Dibuja generates two colored placeholders. Click handlers on the image, the slide
 * button and the write button change control state or print values, and the image, IP and time
 * controls log their events to the console.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Extended.Ejemplo
{
    // Programa de ejemplo: un formulario con los seis controles de Extended
    static class Program
    {
        /// <summary>
        /// Paints a solid background with a white ellipse in the central half; for 160x90 the
        /// ellipse is at (40, 22), sized 80x45, by integer division.
        /// </summary>
        static Image Dibuja(Color color, int ancho, int alto)
        {
            var bmp = new Bitmap(ancho, alto);
            // The Graphics is disposed before the bitmap is returned, and the caller keeps the
            // bitmap.
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
                g.FillEllipse(Brushes.White, ancho / 4, alto / 4, ancho / 2, alto / 2);
            }
            return bmp;
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "Extended", Width = 640, Height = 420 };

            // ImageBoxEx: un clic cambia a la otra imagen con transición
            var imagenes = args.Length >= 2
                ? new[] { Image.FromFile(args[0]), Image.FromFile(args[1]) }
                : new[] { Dibuja(Color.SteelBlue, 160, 90), Dibuja(Color.IndianRed, 80, 120) };
            var imagen = new ImageBoxEx { Left = 220, Top = 10, Width = 200, Height = 150, BorderStyle = BorderStyle.FixedSingle };
            imagen.Imagen = imagenes[0];
            imagen.Animar = true;
            imagen.TiempoAnimacion = 600;
            // The toggle compares references, so any image other than imagenes[0] switches back to
            // the first one.
            imagen.Click += (s, e) => imagen.Imagen = imagen.Imagen == imagenes[0] ? imagenes[1] : imagenes[0];
            imagen.FinTransicion += (s, e) => Console.WriteLine("ImageBoxEx: FinTransicion");

            var marquesina = new MarqueeEx { Left = 220, Top = 170, Width = 300, Height = 20 };
            marquesina.TextoMarquesina = "Extended: una biblioteca de controles para Windows Forms, con este texto que no cabe y se desplaza";
            marquesina.NuevoTextoTemporal("Texto temporal de cinco segundos", 5);

            // TreeViewExtended: imágenes de abierto y cerrado, y un botón que lo desliza
            var iconos = new ImageList();
            iconos.Images.Add(Dibuja(Color.Gray, 16, 16));
            iconos.Images.Add(Dibuja(Color.Gold, 16, 16));
            var arbol = new TreeViewExtended { Dock = DockStyle.Left, Width = 200, ImageList = iconos };
            arbol.Nodes.Add("Colores").Nodes.AddRange(new[] { new TreeNode("Rojo"), new TreeNode("Verde") });
            arbol.Nodes.Add("Formas").Nodes.AddRange(new[] { new TreeNode("Círculo"), new TreeNode("Cuadrado") });
            // These keys are ImageList indices: 0 is the gray bitmap and 1 the gold one.
            arbol.CloseImageKey = 0;
            arbol.OpenImageKey = 1;
            arbol.ExpandCollapseImages = true;
            arbol.Transition = TreeViewTransition.Slide;
            arbol.FixNodeIcons();
            bool arbolVisible = true;
            var deslizar = new Button { Left = 220, Top = 320, Width = 140, Text = "Mostrar/ocultar árbol" };
            // The assignment flips the flag and passes the new value, so the first click passes
            // false.
            deslizar.Click += (s, e) => arbol.SetVisibleWithTransition(arbolVisible = !arbolVisible, 300);

            var ip = new IpAddressEx { Left = 220, Top = 200 };
            ip.SetIP("192.168.0.1");
            ip.ValueChanged += (s, e) => Console.WriteLine("IpAddressEx: ValueChanged " + ip.GetIP());
            var mac = new MacAddressEx { Left = 220, Top = 235 };
            mac.SetMAC("00:1A:2B:3C:4D:5E");
            var hora = new TimePickerEx { Left = 220, Top = 280 };
            hora.SetDateTime(12, 30, 0);
            hora.ValueChanged += (s, e) => Console.WriteLine("TimePickerEx: ValueChanged " + hora.Value);
            var escribir = new Button { Left = 370, Top = 320, Width = 140, Text = "Escribir valores" };
            escribir.Click += (s, e) => Console.WriteLine("IP {0}  MAC {1}  Hora {2}", ip.GetIP(), mac.GetMAC(), hora.Value);

            form.Controls.AddRange(new Control[] { imagen, marquesina, ip, mac, hora, deslizar, escribir, arbol });
            // Shows the form and blocks until it closes.
            Application.Run(form);
        }
    }
}
