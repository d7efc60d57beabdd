using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Extended.Tests
{
    // Aloja los controles en un formulario visible, como lo haría un programa
    static class Formulario
    {
        public static Form Muestra(params Control[] controles)
        {
            var form = new Form { Width = 400, Height = 300 };
            form.Controls.AddRange(controles);
            form.Show();
            Bombea(100);
            return form;
        }

        // Atiende los mensajes de la ventana hasta que se cumple la condición o pasa el tiempo
        public static bool Espera(Func<bool> condicion, int ms)
        {
            var reloj = Stopwatch.StartNew();
            while (!condicion() && reloj.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return condicion();
        }

        public static void Bombea(int ms)
        {
            Espera(() => false, ms);
        }
    }
}
