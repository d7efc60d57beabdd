/*
 * Displays an image scaled to fit the client area and centred, with an optional border and an
 * optional animated transition when the image is replaced. Setting Imagen either refits and
 * repaints at once or, when Animar is on, hands off to OnInicioTransicion, which saves the old
 * image and its rectangle and queues HiloAnimacion on the thread pool. That worker counts
 * Porcentaje down from 100 and sends two custom window messages. WndProc turns the first into a
 * repaint, where OnAnimar grows the new image while shrinking the old one, and the second into
 * OnFinTransicion. A change requested mid-animation is stored, applied when the transition ends,
 * and then FinTransicion is raised.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;

namespace Extended
{
    public class ImageBoxEx : Control
    {
        private bool animar;
        private BorderStyle _borderStyle;
        private Image _imagen;
        private int _padding;
        /// <summary>
        /// Fit factor computed by OnImagenCambio and applied to the image size in GetImagenRect;
        /// starts at 1.0.
        /// </summary>
        private double _scale;

        /// <summary>
        /// The outgoing image and the rectangle it was drawn in, kept so OnAnimar can shrink it
        /// from that rectangle.
        /// </summary>
        private Image _imgAnterior;
        private Rectangle _rectAnterior;
        /// <summary>
        /// _imgAux holds the image set while an animation runs, and _cambioPendiente flags that
        /// OnFinTransicion must apply it; only the newest such image is kept.
        /// </summary>
        private Image _imgAux;
        private bool _cambioPendiente;

        /// <summary>
        /// Shared by the UI thread and the worker thread: Libre tells painting whether to draw
        /// normally, Funcionando lets the worker stop early, and Porcentaje drives each frame.
        /// </summary>
        private ControlHilo _controlAnimacion;
        /// <summary>
        /// Percentage points subtracted from Porcentaje per tick; set only through TiempoAnimacion.
        /// </summary>
        private int _incAnimacion;

        public event EventHandler FinTransicion;

        /// <summary>
        /// Used by the worker thread to reach the control's window; SendMessage blocks until
        /// WndProc has handled each message.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        //Constructor
        public ImageBoxEx()
            : base()
        {
            _imagen = null;
            
            _padding = 0;
            _scale = 1.0D;
            
            _borderStyle = BorderStyle.None;

            Animar = false;
            TiempoAnimacion = 500;
            // The first ControlHilo is marked free and idle, so painting draws the image directly
            // and the first animated set can start.
            _controlAnimacion = new ControlHilo();
            _controlAnimacion.Funcionando = false;
            _controlAnimacion.Libre = true;

            // Double buffering keeps the repaint on every animation tick from flickering.
            DoubleBuffered = true;

            //Agregar los manejastes de eventos necesarios
            this.Paint += new PaintEventHandler(this_Paint);
            this.SizeChanged += new EventHandler(this_SizeChanged);
            this.VisibleChanged += new EventHandler(this_VisibleChanged);
        }

        #region Propiedades

        [Category("Propiedades")]
        [Description("Imagen que mostrará el control")]
        [Browsable(true)]
        public Image Imagen
        {
            get
            {
                return _imagen;
            }
            set
            {
                // With Animar on, the value is not stored here: OnInicioTransicion installs it, or
                // defers it if a transition is already running.
                if (this.Animar)
                {
                    this.OnInicioTransicion(value);
                }
                else
                {
                    _imagen = value;
                    OnImagenCambio(true);
                }
            }
        }

        [Category("Propiedades")]
        [Browsable(true)]
        [Description("Tamaño del borde de la imagen")]
        public int Padding
        {
            get
            {
                return _padding;
            }
            set
            {
                // _padding only widens the rectangle from GetImagenRect(true); scaling and drawing
                // use the unpadded size.
                _padding = value;
                OnImagenCambio(true);
            }
        }
        
        [Category("Propiedades")]
        [Browsable(true)]
        [Description("Tiempo de la animación de transición")]
        public int TiempoAnimacion
        {
            get
            {
                return ((int)Math.Floor(_incAnimacion * 100.0D * 10.0D) * 2);
            }
            set
            {
                if (value <= 1000 && value >= 100)
                {
                    // Integer division runs first: 500 gives 500/10 = 50, 100/50 = 2, doubled to 4
                    // points per tick, so Porcentaje goes from 100 to 0 in 25 ticks of 10 ms plus
                    // repaint time. 300 gives 30, 3.33 floored to 3, then 6. 100 gives 20 and 1000
                    // gives 2.
                    _incAnimacion = ((int)Math.Floor(100.0D / (value / 10)) * 2);
                }
                else
                {
                    // Out-of-range values clamp to the largest step (20) or the smallest (2).
                    if (value < 100)
                    {
                        _incAnimacion = 10 * 2;
                    }
                    if (value > 1000)
                    {
                        _incAnimacion = 1 * 2;
                    }
                }
                
            }
        }

        [Category("Propiedades")]
        [Browsable(true)]
        [Description("Animar el cambio de imagen")]
        public bool Animar {
            get{ return animar; }
            set { animar = value; } }

        [Category("Propiedades")]
        [Browsable(true)]
        [Description("Tipo de borde del control")]
        public BorderStyle BorderStyle
        {
            get
            {
                return _borderStyle;
            }
            set
            {
                // No invalidation here; the new border appears at the next repaint.
                _borderStyle = value;
            }
        }
       
               
        #endregion

        /// <summary>
        /// Refits without repainting; the SizeChanged handler invalidates on its own.
        /// </summary>
        private void OnImagenCambio()
        {
            OnImagenCambio(false);
        }
        /// <summary>
        /// Finds the largest uniform scale that keeps the image's aspect ratio inside the client
        /// rectangle, enlarging as well as shrinking. It fits the image's longer side first and
        /// falls back to the other side if that overflows. Example: 400×300 in a 200×100 client
        /// gives 200/400 = 0.5, projected height 150 exceeds 100, so the scale becomes 100/300 ≈
        /// 0.333.
        /// </summary>
        private void OnImagenCambio(bool invalidar)
        {
            Rectangle rvis = this.ClientRectangle;
            double scale;
            Size tam_img = new Size();
            Image img = _imagen;
            // With no image, _scale keeps its last value and nothing is invalidated.
            if (img != null) {
                tam_img.Width = img.Width;
                tam_img.Height = _imagen.Height;

                if (_imagen.Width > _imagen.Height)
                {
                    scale = ((double)rvis.Width) / ((double)tam_img.Width);
                    double h_proyect = ((double)tam_img.Height) * scale;
                    if (h_proyect > rvis.Height)
                    {
                        scale = ((double)rvis.Height) / ((double)tam_img.Height);
                    }
                }
                else
                {
                    scale = ((double)rvis.Height) / ((double)tam_img.Height);
                    double w_proyect = ((double)tam_img.Width) * scale;

                    if (w_proyect > rvis.Width)
                    {
                        scale = ((double)rvis.Width) / ((double)tam_img.Width);
                    }
                }

                _scale = scale;

                if (invalidar)
                {
                    this.Invalidate();
                }
            }            
        }

        /// <summary>
        /// While Libre is false a transition is running and OnAnimar draws both images; otherwise
        /// the current image goes in its fitted, centred rectangle. The border is drawn afterwards,
        /// on top of the image.
        /// </summary>
        private void this_Paint(object sender, PaintEventArgs e)
        {
            Graphics g;

            g = e.Graphics;

            if (_imagen != null)
            {
                if (_controlAnimacion.Libre == true)
                {
                    Rectangle rImg = this.GetImagenRect();
                    g.DrawImage(_imagen, rImg);
                }
                else
                {
                    this.OnAnimar(g);
                }                
            }
            // FixedSingle uses ForeColor; any other style draws no border.
            switch (this.BorderStyle)
            {
                case BorderStyle.FixedSingle:
                    {
                        Color fcolor = this.ForeColor;
                        Rectangle rCli = this.ClientRectangle;
                        ControlPaint.DrawBorder(g, rCli, fcolor, ButtonBorderStyle.Solid);
                        break;
                    }
                case BorderStyle.Fixed3D:
                    {
                        Rectangle rCli = this.ClientRectangle;
                        ControlPaint.DrawBorder3D(g, rCli, Border3DStyle.Sunken);
                        break;
                    }
            }
        }

        private void this_SizeChanged(object sender, EventArgs e)
        {
            this.OnImagenCambio();
            this.Invalidate();
        }

        /// <summary>
        /// While an animation runs, the worker is pointed at the current Handle so its messages
        /// reach this window.
        /// </summary>
        private void this_VisibleChanged(object sender, EventArgs e)
        {
            if (_controlAnimacion.Funcionando)
            {
                _controlAnimacion.Hventana = this.Handle;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Each tick it asks the window to repaint, sleeps
        /// TiempoEspera ms and lowers Porcentaje by IncPorcentaje, stopping once Porcentaje drops
        /// below zero or Funcionando is cleared. Example with step 4: repaint requests go out at
        /// 100, 96, …, 4, 0, which makes 26, and the last one is at 0, so the final frame shows the
        /// new image at full size.
        /// </summary>
        static void HiloAnimacion(object control)
        {
            ControlHilo ctrl = (ControlHilo)control;

            ctrl.Libre = false;
            ctrl.Funcionando = true;

            while (ctrl.Porcentaje >= 0)
            {
                SendMessage(ctrl.Hventana, 0x40F, 0, 0);

                Thread.Sleep(ctrl.TiempoEspera);
                ctrl.Porcentaje = (ctrl.Porcentaje - ctrl.IncPorcentaje);

                if (ctrl.Funcionando == false)
                {
                    break;
                }
            }

            // Libre is set back before the end message, so a pending image applied in
            // OnFinTransicion can start its own transition.
            ctrl.Libre = true;
            SendMessage(ctrl.Hventana, 0x410, 0, 0);
        }

        /// <summary>
        /// Returns the top-left point that centres a rectangle of rImagen's size inside rControl,
        /// using only the sizes. Example: 100×60 in 300×200 gives (100, 70).
        /// </summary>
        private static Point GetPuntoAnimacion(Rectangle rImagen, Rectangle rControl, byte modo)
        {
            Point punto = new Point();

            // Calculo de inicio horizontal apartir del Width del Control y del Width de la imagen.
            int widthImagen = rImagen.Width / 2;
            punto.X = (rControl.Width / 2) - widthImagen;
            // Calculo de inicio vertical apartir del Height del Control y del Height de la imagen.
            int heightImagen = rImagen.Height / 2;
            punto.Y = (rControl.Height / 2) - heightImagen;
                       
            return punto;
        }

        /// <summary>
        /// Starts a transition only when no worker is running. It saves the outgoing image and
        /// rectangle, installs and fits the new image, then queues the worker with a fresh
        /// ControlHilo that starts at 100 percent with 10 ms per tick.
        /// </summary>
        private void OnInicioTransicion(Image img)
        {
            if (_controlAnimacion.Libre)
            {
                _imgAnterior = _imagen;

                // Taken before _imagen and _scale change, because GetImagenRect reads both.
                Rectangle recImg = GetImagenRect(false);
                _rectAnterior = recImg;

                //Establer la nueva imagen
                _imagen = img;
                this.OnImagenCambio(true);

                //Establecer los Argumentos para la animacion
                _controlAnimacion = new ControlHilo();
                _controlAnimacion.Hventana = this.Handle;

                _controlAnimacion.Porcentaje = 100;
                _controlAnimacion.TiempoEspera = 10;
                _controlAnimacion.IncPorcentaje = _incAnimacion;

                // Iniciar Animacion en un hilo separado
                ThreadPool.QueueUserWorkItem(new WaitCallback(HiloAnimacion), _controlAnimacion);
            }
            else
            {
                //Indicar que el cambio ha sido pedido mientras se animaba
                // Se almacena la imagen y se resuelve posteriormente
                _cambioPendiente = true;
                // A later request in the same animation overwrites this one.
                _imgAux = img;
            }

        }

        /// <summary>
        /// Runs on the UI thread through WndProc once the worker ends. Clearing _imgAnterior stops
        /// the old image from being drawn. A pending image goes through Imagen, so with Animar
        /// still on it starts a new transition before FinTransicion is raised.
        /// </summary>
        private void OnFinTransicion()
        {
            _imgAnterior = null;

            if (_cambioPendiente)
            {
                _cambioPendiente = false;
                this.Imagen = _imgAux;
                _imgAux = null;
            }
            
            //Invocar a los manejadores del evento FinTransicion.
            this.raise_FinTransicion(this, new EventArgs());
        }

        /// <summary>
        /// Both custom codes come from HiloAnimacion: the first asks for a repaint for the next
        /// frame, and the second marks the end of the transition. Handling them here keeps that
        /// work on the UI thread. Every other message goes to the base class.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x40F:
                    {
                        this.Invalidate();
                        break;
                    }
                    
                case 0x410:
                    {
                        this.OnFinTransicion();
                        break;
                    }
                default:
                    {
                        base.WndProc(ref m);
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws one frame. With p = Porcentaje/100, the new image is scaled to (1 - p) of its
        /// fitted size and the old one to p of its saved rectangle, both centred. Example at 75
        /// with a 200×100 new rectangle and a 160×160 old one: new 50×25, old 120×120. The old
        /// image is drawn second, so it lies on top where they overlap.
        /// </summary>
        protected void OnAnimar(Graphics g)
        {
            //Calcular la posicion en la que dibujar ambas imagenes
            double porc;
            Rectangle recImg, recImgAnt;

            porc = (_controlAnimacion.Porcentaje / 100.0D);

            recImg = GetImagenRect(false);
            recImgAnt = _rectAnterior;

            double proporcion = (1 - porc);
            recImg.Width = (int)(((float)recImg.Width) * proporcion );
            recImg.Height = (int)(((float)recImg.Height) * proporcion );

            Point p = GetPuntoAnimacion(recImg, this.ClientRectangle, 1);
            recImg.Location = p;

            recImgAnt.Width = (int)(((float)recImgAnt.Width) * (porc));
            recImgAnt.Height = (int)(((float)recImgAnt.Height) * (porc));

            Point pAnt = GetPuntoAnimacion(recImgAnt, this.ClientRectangle, 1);
            recImgAnt.Location = pAnt;

            g.DrawImage(_imagen, recImg);
            Image img = _imgAnterior;
            // Null when the control had no image before the transition; then only the new image
            // grows in.
            if (img != null) {
                g.DrawImage(img, recImgAnt);
            }
        }

        /// <summary>
        /// Returns the image size times _scale, centred in the client area, or Rectangle.Empty with
        /// no image. includePadding adds _padding to width and height while keeping the centre.
        /// Example: a 200×100 image at scale 0.5 in a 300×200 client gives 100×50 at (100, 75).
        /// </summary>
        public Rectangle GetImagenRect(bool includePadding)
        {
            Rectangle r, recCli;
            Image img;
            Size tamImg = new Size();
            Point punto = new Point();
            double d;

            recCli = this.ClientRectangle;
            img = _imagen;

            if (img == null)
            {
                return Rectangle.Empty;
            }
            else
            {
                tamImg.Width = (int)(((double)img.Width) * _scale);
                tamImg.Height = (int)(((double)_imagen.Height) * _scale);

                if (includePadding)
                {
                    tamImg.Width = tamImg.Width + _padding;
                    tamImg.Height = tamImg.Height + _padding;
                }

                d = (recCli.Width * 0.5D);
                punto.X = (int)(d - (((double)tamImg.Width) * 0.5D));

                d = (recCli.Height * 0.5D);
                punto.Y = (int)(d - (((double)tamImg.Height) * 0.5D));

                r = new Rectangle(punto, tamImg);
            }
            return r;
        }
        public Rectangle GetImagenRect()
        {
            return GetImagenRect(false);
        }

        /// <summary>
        /// The delegate is copied to a local so the null check and the call use the same handler
        /// list.
        /// </summary>
        protected void raise_FinTransicion(Object sender, EventArgs e)
        {
			EventHandler finTransicionEvent;
			
			finTransicionEvent = this.FinTransicion;
            if (finTransicionEvent != null) {
                finTransicionEvent(sender, e);
            }
        }
    }
}
