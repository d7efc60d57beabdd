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

        private Mutex m_mutListaTemporal;

        private bool m_pintandoTemporales;

        private ControlHilo m_controlMovimiento;

        private ControlHilo m_controlTiempo;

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
            var controlHilo = new ControlHilo();
            m_controlMovimiento = controlHilo;
            controlHilo.Libre = true;
            m_controlMovimiento.Funcionando = false;
            m_controlMovimiento.Porcentaje = 0;
            m_controlMovimiento.TiempoEspera = 50;
            var controlHilo2 = new ControlHilo();
            m_controlTiempo = controlHilo2;
            controlHilo2.Libre = true;
            m_controlTiempo.Funcionando = false;
            m_controlTiempo.Porcentaje = 0;
            m_controlTiempo.TiempoEspera = 0;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            var color = Color.Transparent;
            BackColor = color;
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

        private static void HiloDesplazamiento(object sender)
        {
            var controlHilo = (ControlHilo)sender;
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

        private static void HiloTemporizador(object sender)
        {
            var controlHilo = (ControlHilo)sender;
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
            PointF pointF;
            checked
            {
                pointF = default;
                var graphics = e.Graphics;
                var sizeF = graphics.MeasureString(m_textoActual, Font);
                if (m_controlMovimiento.Funcionando)
                {
                    var width = (float)(int)Width;
                    var num = (float)(sizeF.Width + width);
                    var num2 = (float)(m_controlMovimiento.Porcentaje * 0.01);
                    num = (float)((float)(int)Width - num * (double)num2);
                    var pointF2 = new PointF(num, 0f);
                    pointF = pointF2;
                }
                else
                {
                    var pointF3 = new PointF(0f, 0f);
                    pointF = pointF3;
                }

                SuspendLayout();
                graphics.DrawString(m_textoActual, Font, Brushes.Black, pointF);
                ResumeLayout(true);
            }
        }

        private void ResetMarquesina()
        {
            checked
            {
                var num = -1;
                SizeF empty;
                string textoActual;
                var graphics = CreateGraphics();
                if (m_pintandoTemporales)
                {
                    m_mutListaTemporal.WaitOne();
                    textoActual = m_textosTemporales[0];
                    num = m_tiemposTemporales[0];
                    m_mutListaTemporal.ReleaseMutex();
                }
                else
                    textoActual = m_textoPrincipal;

                empty = graphics.MeasureString(textoActual, Font);
                var cabeTexto = (float)Bounds.Width > empty.Width;
                if (num != -1)
                {
                    var num2 = 10;
                    if (!m_controlTiempo.Libre)
                    {
                        m_controlTiempo.Funcionando = false;
                        var num3 = m_controlTiempo.TiempoEspera * 1000 / 10;
                        while (num2 > 0)
                        {
                            Thread.Sleep(num3);
                            --num2;
                            if (m_controlTiempo.Libre)
                                break;
                        }
                    }

                    m_controlTiempo.Funcionando = true;
                    m_controlTiempo.TiempoEspera = num;
                }

                var controlHilo = m_controlMovimiento;
                if (controlHilo.Funcionando)
                {
                    if (cabeTexto)
                    {
                        controlHilo.Funcionando = false;
                        var num4 = 10;
                        controlHilo = m_controlMovimiento;
                        if (!controlHilo.Libre)
                        {
                            var num5 = controlHilo.TiempoEspera / 10;
                            while (num4 > 0)
                            {
                                Thread.Sleep(num5);
                                --num4;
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
                        var num6 = 10;
                        controlHilo = m_controlMovimiento;
                        if (!controlHilo.Libre)
                        {
                            var num7 = controlHilo.TiempoEspera / 10;
                            while (num6 > 0)
                            {
                                Thread.Sleep(num7);
                                --num6;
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

                if (num != -1)
                    ThreadPool.QueueUserWorkItem(HiloTemporizador, m_controlTiempo);
            }
        }

        private void this_CambioVisibilidad(object sender, EventArgs e)
        {
            if (!Visible)
                return;

            var handle = Handle;
            m_controlTiempo.Hventana = handle;
            handle = Handle;
            m_controlMovimiento.Hventana = handle;
        }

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
