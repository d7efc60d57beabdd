/*
 * Shows a single-line text that stays still when it fits the control and scrolls right to left
 * when it does not, and can swap in queued temporary texts shown for a number of seconds each. Two
 * thread-pool workers do the timing: one steps the scroll position and sends message 1039 to
 * repaint, and the other counts down seconds and sends 1025 to drop the current temporary text.
 * Each worker shares a ControlHilo with the UI thread; Funcionando asks it to run and Libre
 * reports that it has left its loop. Every text change goes through ResetMarquesina, which stops,
 * restarts or keeps each worker.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Extended
{
    public class MarqueeEx : Control
    {
        private string m_textoPrincipal;

        private string m_textoActual;

        private string[] m_textosTemporales;

        private int[] m_tiemposTemporales;

        /// <summary>
        /// Guards the parallel temporary lists, whose first entries are the text on screen and its
        /// duration in seconds.
        /// </summary>
        private Mutex m_mutListaTemporal;

        private bool m_pintandoTemporales;

        /// <summary>
        /// Shared with the scroll worker; TiempoEspera here is milliseconds per step.
        /// </summary>
        private ControlHilo m_controlMovimiento;

        /// <summary>
        /// Shared with the timer worker; TiempoEspera here is the seconds still to count down.
        /// </summary>
        private ControlHilo m_controlTiempo;

        /// <summary>
        /// SendMessage blocks the worker until the window procedure on the UI thread has handled
        /// the message, so repaints and dequeues run there.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        protected static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        public MarqueeEx()
        {
            using (new Control())
            {
            }

            m_textosTemporales = new string[0];
            m_tiemposTemporales = new int[0];
            m_mutListaTemporal = new Mutex(false);
            m_controlMovimiento = new ControlHilo();
            m_controlMovimiento.Libre = true;
            m_controlMovimiento.Funcionando = false;
            m_controlMovimiento.Porcentaje = 0;
            m_controlMovimiento.TiempoEspera = 50;
            m_controlTiempo = new ControlHilo();
            m_controlTiempo.Libre = true;
            m_controlTiempo.Funcionando = false;
            m_controlTiempo.Porcentaje = 0;
            m_controlTiempo.TiempoEspera = 0;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Paint += PintaTexto;
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            VisibleChanged += this_CambioVisibilidad;
        }

        public string TextoMarquesina
        {
            get => m_textoPrincipal;
            set
            {
                m_textoPrincipal = value;
                ResetMarquesina();
            }
        }

        /// <summary>
        /// Delay per scroll step in milliseconds; values under 50 are ignored. A pass is 101 steps,
        /// so 50 ms takes about five seconds.
        /// </summary>
        public int TiempoMarquesina
        {
            get => m_controlMovimiento.TiempoEspera;
            set
            {
                if (value < 50)
                    return;

                m_controlMovimiento.TiempoEspera = value;
            }
        }

        /// <summary>
        /// If temporaries are already showing, the new text waits behind them; otherwise the
        /// display switches to it at once.
        /// </summary>
        public void NuevoTextoTemporal(string texto, int tiempo)
        {
            m_mutListaTemporal.WaitOne();
            Module1.Agregar(ref m_textosTemporales, texto);
            Module1.Agregar(ref m_tiemposTemporales, tiempo);
            m_mutListaTemporal.ReleaseMutex();
            if (!m_pintandoTemporales)
            {
                m_pintandoTemporales = true;
                ResetMarquesina();
            }
        }

        /// <summary>
        /// Drops the queue head, returns to the main text once the queue is empty, and redraws; the
        /// timer reaches this through message 1025.
        /// </summary>
        public void CancelaTextoTemporal()
        {
            m_mutListaTemporal.WaitOne();
            Module1.QuitarPrimero(ref m_textosTemporales);
            Module1.QuitarPrimero(ref m_tiemposTemporales);
            if (m_tiemposTemporales.Length == 0)
                m_pintandoTemporales = false;

            m_mutListaTemporal.ReleaseMutex();
            ResetMarquesina();
        }

        /// <summary>
        /// Advances Porcentaje one step, wrapping past 100 to 0, and asks for a repaint until
        /// Funcionando is cleared; Libre stays false while inside so ResetMarquesina can wait for
        /// the loop to end.
        /// </summary>
        private static void HiloDesplazamiento(object estado)
        {
            var controlHilo = (ControlHilo)estado;
            controlHilo.Libre = false;
            if (controlHilo.Funcionando)
                do
                {
                    checked
                    {
                        ++controlHilo.Porcentaje;
                        if (controlHilo.Porcentaje > 100)
                            controlHilo.Porcentaje = 0;

                        SendMessage(controlHilo.Hventana, 1039U, 0, 0);
                        Thread.Sleep(controlHilo.TiempoEspera);
                    }
                }
                while (controlHilo.Funcionando);

            controlHilo.Libre = true;
        }

        /// <summary>
        /// Counts TiempoEspera down one second per sleep, so 3 means three sleeps, and sends 1025
        /// only if not cancelled meanwhile.
        /// </summary>
        private static void HiloTemporizador(object estado)
        {
            var controlHilo = (ControlHilo)estado;
            controlHilo.Libre = false;
            checked
            {
                if (controlHilo.Funcionando)
                    while (controlHilo.TiempoEspera > 0)
                    {
                        Thread.Sleep(1000);
                        --controlHilo.TiempoEspera;
                        if (!controlHilo.Funcionando)
                            break;
                    }

                if (controlHilo.Funcionando)
                    SendMessage(controlHilo.Hventana, 1025U, 0, 0);

                controlHilo.Libre = true;
            }
        }

        private void PintaTexto(object sender, PaintEventArgs e)
        {
            PointF posicion;
            checked
            {
                var graphics = e.Graphics;
                var tamTexto = graphics.MeasureString(m_textoActual, Font);
                if (m_controlMovimiento.Funcionando)
                {
                    // The text travels from the right edge to fully off the left: with Width 200,
                    // text width 100 and 50%, x = 200 − 300 × 0.5 = 50.
                    var recorrido = tamTexto.Width + Width;
                    var fraccion = (float)(m_controlMovimiento.Porcentaje * 0.01);
                    posicion = new PointF((float)(Width - recorrido * (double)fraccion), 0f);
                }
                else
                {
                    posicion = new PointF(0f, 0f);
                }

                SuspendLayout();
                graphics.DrawString(m_textoActual, Font, Brushes.Black, posicion);
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// A temporary text arms the countdown; a text wider than the control starts or keeps
        /// scrolling, while one that fits stops scrolling and is drawn at the origin.
        /// </summary>
        private void ResetMarquesina()
        {
            checked
            {
                var tiempoTemporal = -1;
                SizeF tamTexto;
                string textoActual;
                var graphics = CreateGraphics();
                if (m_pintandoTemporales)
                {
                    m_mutListaTemporal.WaitOne();
                    textoActual = m_textosTemporales[0];
                    tiempoTemporal = m_tiemposTemporales[0];
                    m_mutListaTemporal.ReleaseMutex();
                }
                else
                    textoActual = m_textoPrincipal;

                tamTexto = graphics.MeasureString(textoActual, Font);
                var cabeTexto = Bounds.Width > tamTexto.Width;
                if (tiempoTemporal != -1)
                {
                    var intentos = 10;
                    // An older countdown is cancelled and polled up to ten times at a tenth of its
                    // remaining time, so 5 seconds left gives 500 ms polls.
                    if (!m_controlTiempo.Libre)
                    {
                        m_controlTiempo.Funcionando = false;
                        var espera = m_controlTiempo.TiempoEspera * 1000 / 10;
                        while (intentos > 0)
                        {
                            Thread.Sleep(espera);
                            --intentos;
                            if (m_controlTiempo.Libre)
                                break;
                        }
                    }

                    m_controlTiempo.Funcionando = true;
                    m_controlTiempo.TiempoEspera = tiempoTemporal;
                }

                var controlHilo = m_controlMovimiento;
                if (controlHilo.Funcionando)
                {
                    // While scrolling, a text that now fits stops the worker and is redrawn still;
                    // one that doesn't fit replaces the old text and restarts from 0% on the same
                    // worker.
                    if (cabeTexto)
                    {
                        controlHilo.Funcionando = false;
                        var intentos = 10;
                        if (!controlHilo.Libre)
                        {
                            var espera = controlHilo.TiempoEspera / 10;
                            while (intentos > 0)
                            {
                                Thread.Sleep(espera);
                                --intentos;
                                if (m_controlMovimiento.Libre)
                                    break;
                            }
                        }

                        m_textoActual = textoActual;
                        Invalidate();
                    }
                    else
                    {
                        m_textoActual = textoActual;
                        controlHilo.Porcentaje = 0;
                    }
                }
                else
                {
                    m_textoActual = textoActual;
                    if (!cabeTexto)
                    {
                        // Waits up to ten tenths of a step for a previous scroll loop to leave
                        // before queueing a new one.
                        var intentos = 10;
                        if (!controlHilo.Libre)
                        {
                            var espera = controlHilo.TiempoEspera / 10;
                            while (intentos > 0)
                            {
                                Thread.Sleep(espera);
                                --intentos;
                                if (m_controlMovimiento.Libre)
                                    break;
                            }
                        }

                        m_textoActual = textoActual;
                        controlHilo.Funcionando = true;
                        ThreadPool.QueueUserWorkItem(HiloDesplazamiento, m_controlMovimiento);
                    }
                    else
                        Invalidate();
                }

                if (tiempoTemporal != -1)
                    ThreadPool.QueueUserWorkItem(HiloTemporizador, m_controlTiempo);
            }
        }

        /// <summary>
        /// Workers send to the handle copied here, which happens only when the control becomes
        /// visible; reading Handle creates it if needed.
        /// </summary>
        private void this_CambioVisibilidad(object sender, EventArgs e)
        {
            if (!Visible)
                return;

            m_controlTiempo.Hventana = Handle;
            m_controlMovimiento.Hventana = Handle;
        }

        /// <summary>
        /// Runs on the UI thread: 1039 repaints at the new Porcentaje, and 1025 removes the expired
        /// temporary text.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 1039)
                Invalidate();

            if (m.Msg == 1025)
                CancelaTextoTemporal();
        }
    }
}
