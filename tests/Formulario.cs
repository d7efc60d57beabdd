using System;
using System.Diagnostics;
using System.Reflection;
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
            // Lets the new window handle its creation and paint messages before the test looks at
            // it.
            Bombea(100);
            return form;
        }

        // Atiende los mensajes de la ventana hasta que se cumple la condición o pasa el tiempo
        public static bool Espera(Func<bool> condicion, int ms)
        {
            var reloj = Stopwatch.StartNew();
            while (!condicion() && reloj.ElapsedMilliseconds < ms)
            {
                // The test runs on the UI thread, so without this no paint, timer or focus message
                // would run.
                Application.DoEvents();
                Thread.Sleep(5);
            }
            // Checked once more so that a condition met during the last sleep still counts.
            return condicion();
        }

        public static void Bombea(int ms)
        {
            // A condition that is never true just pumps messages for the whole time.
            Espera(() => false, ms);
        }

        public static TextBox Caja(Control control, string nombre)
        {
            // Searches direct children only. Throws if no child has that name.
            return (TextBox)control.Controls.Find(nombre, false)[0];
        }

        // Cada carácter como lo da el teclado: KeyPress, el carácter si la caja no lo rechaza, y KeyUp
        public static void Teclea(TextBox caja, string texto)
        {
            foreach (char c in texto)
            {
                var e = new KeyPressEventArgs(c);
                Lanza(caja, "OnKeyPress", e);
                if (!e.Handled)
                    caja.SelectedText = c.ToString();
                // A period maps to OemPeriod. Other characters are cast to Keys, which matches for
                // A–Z, digits and space.
                Suelta(caja, c == '.' ? Keys.OemPeriod : (Keys)char.ToUpper(c));
            }
        }

        public static void Suelta(TextBox caja, Keys tecla)
        {
            Lanza(caja, "OnKeyUp", new KeyEventArgs(tecla));
        }

        static void Lanza(Control control, string metodo, EventArgs e)
        {
            // These handlers are protected, so they are reached by reflection on Control.
            typeof(Control).GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }
    }
}
