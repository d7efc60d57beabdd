/*
 * Lets the user enter an IPv4 address in four text boxes of up to three characters, with dots
 * painted between them. Keys other than digits and control characters are dropped. A third digit,
 * Space or a period key moves focus to the next box, and Shift with Space or a period moves back.
 * AjustarValor turns an empty box into 0 and caps values above 255; it runs on focus loss, on each
 * third digit, and in SetIP and GetIP. SetIP checks a dotted string with ParseIP before filling
 * the boxes, and ValueChanged is raised on each focus loss and per box in SetIP.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Extended
{
    public class IpAddressEx : UserControl
    {
        private TextBox _ipBox1;
        private TextBox _ipBox2;
        private TextBox _ipBox3;
        private TextBox _ipBox4;
        /// <summary>
        /// The same four boxes, left to right; indexes 0–3 drive navigation and the GetIP blocks.
        /// </summary>
        private TextBox[] _cajas;
        private System.ComponentModel.Container components;
        public event EventHandler ValueChanged;
                
        #region Constructores y Destructores
        public IpAddressEx()
            : base()
        {
            InitializeComponent();

            this.Paint += new PaintEventHandler(this_Paint);
            
            _ipBox1.KeyUp +=new KeyEventHandler(_ipBox_KeyUp);
            _ipBox2.KeyUp += new KeyEventHandler(_ipBox_KeyUp);
            _ipBox3.KeyUp += new KeyEventHandler(_ipBox_KeyUp);
            _ipBox4.KeyUp += new KeyEventHandler(_ipBox_KeyUp);

            _ipBox1.KeyPress += new KeyPressEventHandler(_ipBox_KeyPress);
            _ipBox2.KeyPress += new KeyPressEventHandler(_ipBox_KeyPress);
            _ipBox3.KeyPress += new KeyPressEventHandler(_ipBox_KeyPress);
            _ipBox4.KeyPress += new KeyPressEventHandler(_ipBox_KeyPress);

            _ipBox1.LostFocus += new EventHandler(_ipBox_LostFocus);
            _ipBox2.LostFocus += new EventHandler(_ipBox_LostFocus);
            _ipBox3.LostFocus += new EventHandler(_ipBox_LostFocus);
            _ipBox4.LostFocus += new EventHandler(_ipBox_LostFocus);

            _cajas = new TextBox[4];
            _cajas[0] = _ipBox1;
            _cajas[1] = _ipBox2;
            _cajas[2] = _ipBox3;
            _cajas[3] = _ipBox4;
            int c = 0;
            do
            {
                _cajas[c].Text = "0";
                c++;
            } while (c < 4);
        }

        private void LiberarComponentes()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Disposing releases components before the base class disposes the child boxes; the
        /// finally makes the base call run even if that release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    LiberarComponentes();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

        private void InitializeComponent()
        {
            this._ipBox1 = new TextBox();
            this._ipBox2 = new TextBox();
            this._ipBox3 = new TextBox();
            this._ipBox4 = new TextBox();
            base.SuspendLayout();
            this._ipBox1.BorderStyle = BorderStyle.FixedSingle;
            this._ipBox1.Location = new Point(11, 5);
            this._ipBox1.MaxLength = 3;
            this._ipBox1.Name = "_ipBox1";
            this._ipBox1.Size = new Size(30, 20);
            this._ipBox1.TabIndex = 0;
            this._ipBox1.TextAlign = HorizontalAlignment.Right;
            this._ipBox2.BorderStyle = BorderStyle.FixedSingle;
            this._ipBox2.Location = new Point(47, 5);
            this._ipBox2.MaxLength = 3;
            this._ipBox2.Name = "_ipBox2";
            this._ipBox2.Size = new Size(30, 20);
            this._ipBox2.TabIndex = 1;
            this._ipBox2.TextAlign = HorizontalAlignment.Right;
            this._ipBox3.BorderStyle = BorderStyle.FixedSingle;
            this._ipBox3.Location = new Point(83, 5);
            this._ipBox3.MaxLength = 3;
            this._ipBox3.Name = "_ipBox3";
            this._ipBox3.Size = new Size(30, 20);
            this._ipBox3.TabIndex = 2;
            this._ipBox3.TextAlign = HorizontalAlignment.Right;
            this._ipBox4.BorderStyle = BorderStyle.FixedSingle;
            this._ipBox4.Location = new Point(119, 5);
            this._ipBox4.MaxLength = 3;
            this._ipBox4.Name = "_ipBox4";
            this._ipBox4.Size = new Size(30, 20);
            this._ipBox4.TabIndex = 3;
            this._ipBox4.TextAlign = HorizontalAlignment.Right;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this._ipBox4);
            base.Controls.Add(this._ipBox3);
            base.Controls.Add(this._ipBox2);
            base.Controls.Add(this._ipBox1);
            base.Name = "IpAddressEx";
            base.Size = new Size(160, 31);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        #region Manejadores de Eventos
        /// <summary>
        /// Each dot sits at the midpoint of the gap between two neighbouring boxes, is 4 px wide
        /// and lies just above the boxes' bottom edge. With the layout in InitializeComponent, box
        /// 1 ends at 41 and box 2 starts at 47, so that dot is centred on x = 44.
        /// </summary>
        private void this_Paint(object sender, PaintEventArgs e)
        {
            int[] puntos = new int[3];
            Graphics g = e.Graphics;

            // Coordenadas en "x" de los puntos
            puntos[0] = (this._ipBox4.Bounds.Right + this._ipBox3.Bounds.Left) / 2;
            puntos[1] = (this._ipBox3.Bounds.Right + this._ipBox2.Bounds.Left) / 2;
            puntos[2] = (this._ipBox2.Bounds.Right + this._ipBox1.Bounds.Left) / 2;

            // Coordenadas en "y" de los puntos
            int y = this._ipBox1.Bounds.Bottom - 4;

            for (int i = 0; i < 3; i++)
            {
                g.FillEllipse(Brushes.Black, (puntos[i] - 2), y, 4, 4);
            }

        }

        /// <summary>
        /// Normalises one box: empty becomes "0" and a value over 255 becomes "255". It returns
        /// true only when it capped a value. Examples: "300" gives "255" and true, "" gives "0" and
        /// false, and "42" stays as it is and gives false. Convert.ToInt32 throws on text that is
        /// not a number.
        /// </summary>
        private bool AjustarValor(TextBox box)
        {
            int valor;
            
            if (string.IsNullOrEmpty(box.Text)) {
                box.Text = "0";
                return false;
            }
            valor = Convert.ToInt32(box.Text);
            if (valor > 255)
            {
                box.Text = "255";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the index of the sending box, with 0 if none matches. Space, keypad Decimal or the
        /// main period key then moves to the next box, or the previous one with Shift, and selects
        /// its text. Nothing happens at either end.
        /// </summary>
        private void _ipBox_KeyUp(Object sender, KeyEventArgs e)
        {
            int ncaja = 0;
            for (int i = 0; i < _cajas.Length; i++)
            {
                if (_cajas[i] == (TextBox)sender)
                {
                    ncaja = i;
                    break;
                }
            }

            // Separator keys do nothing while the box is empty.
            if (_cajas[ncaja].Text != string.Empty)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Space ||
                     e.KeyCode == System.Windows.Forms.Keys.Decimal ||
                     e.KeyCode == System.Windows.Forms.Keys.OemPeriod)
                {
                    int siguiente;

                    if (e.Shift)
                    {
                        siguiente = ncaja - 1;
                    }
                    else
                    {
                        siguiente = ncaja + 1;
                    }

                    if (siguiente >= 0 && siguiente <= 3)
                    {
                        _cajas[siguiente].Focus();
                        _cajas[siguiente].SelectAll();
                    }
                }
            }
        }

        /// <summary>
        /// Printable non-digits are discarded, and control characters such as Backspace pass
        /// through. A digit typed into a box that already holds two characters is appended here,
        /// capped by AjustarValor, and focus moves on. In the fourth box num becomes 4 and this
        /// branch is skipped, so the TextBox inserts the digit itself within MaxLength 3.
        /// </summary>
        private void _ipBox_KeyPress(Object sender, KeyPressEventArgs e)
        {
            TextBox box = (TextBox)sender;

            if (!Char.IsDigit(e.KeyChar))
            {
                if (Char.IsControl(e.KeyChar))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

            }
            else
            {
                if (box.Text.Length == 2)
                {
                    int num=0;
                    foreach (TextBox txt in _cajas)
                    {
                        if (box == txt)
                        {
                            break;
                        }
                        num++;
                    }
                    num++; // Ir a la siguiente caja

                    if (((uint)num <= 3u))
                    {
                        // Marked handled so the TextBox does not insert the same character a
                        // second time.
                        e.Handled = true;
                        box.Text = (box.Text + e.KeyChar);

                        AjustarValor(box);

                        _cajas[num].Focus();
                        _cajas[num].SelectAll();
                    }
                }
            }
                        
        }

        /// <summary>
        /// Each focus loss normalises the box and raises ValueChanged, whether or not the text
        /// changed.
        /// </summary>
        private void _ipBox_LostFocus(Object sender, EventArgs e)
        {
            TextBox box = (TextBox)sender;
            AjustarValor(box);

            OnValorCambio();
        }
        #endregion

        #region Metodos
        private string[] ParseIP(string str)
        {
            bool correcto = true;
            string[] partes = str.Split(new char[] { '.' });
            if (partes.Length == 4)
            {
                for (int i = 0; (i < 4) && correcto; i++)
                {
                    int num;
                    try
                    {
                        num = Convert.ToInt32(partes[i]);
                        if ((num < 0) || (num > 0xff))
                        {
                            correcto = false;
                        }
                    }
                    catch (Exception)
                    {
                        correcto = false;
                    }
                }
                if (correcto)
                {
                    return partes;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Fills the boxes only when ParseIP accepts the whole string, so an invalid address leaves
        /// them unchanged and returns false. A successful call raises ValueChanged four times, once
        /// after each box is set.
        /// </summary>
        public bool SetIP(string cadena)
        {
            string[] partes = this.ParseIP(cadena);
            if (partes != null)
            {
                int index = 0;
                do
                {
                    _cajas[index].Text = partes[index];
                    this.AjustarValor(this._cajas[index]);
                    this.OnValorCambio();
                    index++;
                }
                while (index < 4);
                return true;
            }
            return false;
        }

        public string GetIP(int bloque)
        {
            // The uint cast turns negative indexes into large values, so one bound check rejects
            // both ends and returns null. The text is returned without normalising.
            if (((uint)bloque <= 3u))
            {
                return _cajas[bloque].Text;
            }
            return null;
        }
        /// <summary>
        /// Normalises all four boxes first, so empty ones read as 0 and values over 255 as 255,
        /// then joins them with dots.
        /// </summary>
        public string GetIP()
        {
            int index = 0;
            do
            {
                this.AjustarValor(this._cajas[index]);
                index++;
            }
            while (index < 4);
            return string.Format("{0}.{1}.{2}.{3}", this._cajas[0].Text, this._cajas[1].Text, this._cajas[2].Text, this._cajas[3].Text);
        }

        /// <summary>
        /// Returns -1 for an index outside 0–3. The box is not normalised first, so an empty box
        /// makes Convert.ToInt32 throw.
        /// </summary>
        public int GetIPnum(int bloque)
        {
            if ((uint)bloque <= 3u)
            {
                return Convert.ToInt32(GetIP(bloque));
            }
            else
            {
                return -1;
            }
        }

        #region Eventos Category
		/// <summary>
		/// Public, so callers can also raise ValueChanged, alongside focus loss and SetIP.
		/// </summary>
		public void OnValorCambio()
		{
			raise_ValueChanged(this, new EventArgs());
		}

        protected void raise_ValueChanged(Object sender, EventArgs e)
        {
            EventHandler eh;
            // Read once into a local so the null check and the call see the same handler list.
            eh = this.ValueChanged;
            if (eh != null)
            {
                eh(sender, e);
            }
        }
        #endregion
        #endregion
    }
}
