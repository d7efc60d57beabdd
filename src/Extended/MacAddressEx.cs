/*
 * Edits a six-byte hardware address as six two-digit hexadecimal boxes in a row, with painted dot
 * pairs between them as separators. Key handlers allow only hex digits and control keys. Focus
 * moves on when a box fills, and space or period steps between boxes (Shift steps back). One
 * helper normalizes a box when it loses focus, fills up or is read for the full address: bad text
 * becomes "0", values over 255 become "FF" and letters become upper case. SetMAC loads a separated
 * string, and GetMAC returns colon-joined pairs or one box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Extended
{
    public class MacAddressEx : UserControl
    {
        private TextBox _macBox1;

        private TextBox _macBox2;

        private TextBox _macBox3;

        private TextBox _macBox4;

        private TextBox _macBox5;

        private TextBox _macBox6;

        /// <summary>
        /// Boxes in tab order, so an index is the byte position 0–5; handlers find their sender by
        /// scanning this array.
        /// </summary>
        private TextBox[] _cajas;

        private System.ComponentModel.Container components;

        public MacAddressEx()
        {
            InitializeComponent();
            // Handlers are attached before _cajas exists; the "0" written below is one character,
            // so TextChanged returns before it would index the array.
            _macBox1.KeyUp += _macBox_KeyUp;
            _macBox2.KeyUp += _macBox_KeyUp;
            _macBox3.KeyUp += _macBox_KeyUp;
            _macBox4.KeyUp += _macBox_KeyUp;
            _macBox5.KeyUp += _macBox_KeyUp;
            _macBox6.KeyUp += _macBox_KeyUp;
            _macBox1.KeyPress += _macBox_KeyPress;
            _macBox2.KeyPress += _macBox_KeyPress;
            _macBox3.KeyPress += _macBox_KeyPress;
            _macBox4.KeyPress += _macBox_KeyPress;
            _macBox5.KeyPress += _macBox_KeyPress;
            _macBox6.KeyPress += _macBox_KeyPress;
            _macBox1.LostFocus += _macBox_LostFocus;
            _macBox2.LostFocus += _macBox_LostFocus;
            _macBox3.LostFocus += _macBox_LostFocus;
            _macBox4.LostFocus += _macBox_LostFocus;
            _macBox5.LostFocus += _macBox_LostFocus;
            _macBox6.LostFocus += _macBox_LostFocus;
            _macBox1.TextChanged += _macBox_TextChanged;
            _macBox2.TextChanged += _macBox_TextChanged;
            _macBox3.TextChanged += _macBox_TextChanged;
            _macBox4.TextChanged += _macBox_TextChanged;
            _macBox5.TextChanged += _macBox_TextChanged;
            _macBox6.TextChanged += _macBox_TextChanged;
            _cajas = new TextBox[6]
            {
                _macBox1,
                _macBox2,
                _macBox3,
                _macBox4,
                _macBox5,
                _macBox6
            };
            for (var i = 0; i <= 5; i++)
                _cajas[i].Text = "0";
        }

        private void LiberarComponentes()
        {
            if (components != null)
                components.Dispose();
        }

        /// <summary>
        /// Places six 30-pixel boxes 36 pixels apart from x=11, each capped at two characters;
        /// OnPaint derives the separator dots from these bounds.
        /// </summary>
        private void InitializeComponent()
        {
            _macBox1 = new System.Windows.Forms.TextBox();
            _macBox2 = new System.Windows.Forms.TextBox();
            _macBox3 = new System.Windows.Forms.TextBox();
            _macBox4 = new System.Windows.Forms.TextBox();
            _macBox5 = new System.Windows.Forms.TextBox();
            _macBox6 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _macBox1
            // 
            _macBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _macBox1.Location = new System.Drawing.Point(11, 5);
            _macBox1.MaxLength = 2;
            _macBox1.Name = "_macBox1";
            _macBox1.Size = new System.Drawing.Size(30, 20);
            _macBox1.TabIndex = 0;
            _macBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _macBox2
            // 
            _macBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _macBox2.Location = new System.Drawing.Point(47, 5);
            _macBox2.MaxLength = 2;
            _macBox2.Name = "_macBox2";
            _macBox2.Size = new System.Drawing.Size(30, 20);
            _macBox2.TabIndex = 1;
            _macBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _macBox3
            // 
            _macBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _macBox3.Location = new System.Drawing.Point(83, 5);
            _macBox3.MaxLength = 2;
            _macBox3.Name = "_macBox3";
            _macBox3.Size = new System.Drawing.Size(30, 20);
            _macBox3.TabIndex = 2;
            _macBox3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _macBox4
            // 
            _macBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _macBox4.Location = new System.Drawing.Point(119, 5);
            _macBox4.MaxLength = 2;
            _macBox4.Name = "_macBox4";
            _macBox4.Size = new System.Drawing.Size(30, 20);
            _macBox4.TabIndex = 3;
            _macBox4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _macBox5
            // 
            _macBox5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _macBox5.Location = new System.Drawing.Point(155, 5);
            _macBox5.MaxLength = 2;
            _macBox5.Name = "_macBox5";
            _macBox5.Size = new System.Drawing.Size(30, 20);
            _macBox5.TabIndex = 4;
            _macBox5.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _macBox6
            // 
            _macBox6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _macBox6.Location = new System.Drawing.Point(191, 5);
            _macBox6.MaxLength = 2;
            _macBox6.Name = "_macBox6";
            _macBox6.Size = new System.Drawing.Size(30, 20);
            _macBox6.TabIndex = 5;
            _macBox6.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // MacAddressEx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(_macBox6);
            this.Controls.Add(_macBox5);
            this.Controls.Add(_macBox4);
            this.Controls.Add(_macBox3);
            this.Controls.Add(_macBox2);
            this.Controls.Add(_macBox1);
            this.Name = "MacAddressEx";
            this.Size = new System.Drawing.Size(225, 31);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var puntos = new int[5];
            var graphics = e.Graphics;
            // Each dot column sits at the middle of a pair's combined span: (11 + 77) / 2 = 44,
            // inside the gap between x=41 and x=47.
            puntos[0] = (_macBox5.Bounds.Left + _macBox6.Bounds.Right) / 2;
            puntos[1] = (_macBox4.Bounds.Left + _macBox5.Bounds.Right) / 2;
            puntos[2] = (_macBox3.Bounds.Left + _macBox4.Bounds.Right) / 2;
            puntos[3] = (_macBox2.Bounds.Left + _macBox3.Bounds.Right) / 2;
            puntos[4] = (_macBox1.Bounds.Left + _macBox2.Bounds.Right) / 2;
            // Two 4×4 dots per gap form a colon; with top 5 and height 20 they start at y=9 and
            // y=19.
            var yArriba = (int)(_macBox1.Bounds.Top + _macBox1.Bounds.Height * 0.4000000059604645) - 4;
            var yAbajo = (int)(_macBox1.Bounds.Top + _macBox1.Bounds.Height * 0.8999999761581421) - 4;
            var i = 0;
            do
            {
                graphics.FillEllipse(Brushes.Black, puntos[i] - 2, yArriba, 4, 4);
                graphics.FillEllipse(Brushes.Black, puntos[i] - 2, yAbajo, 4, 4);
                i++;
            }
            while (i <= 4);
            base.OnPaint(e);
        }

        /// <summary>
        /// Rewrites one box in place and returns true only when its text had to be replaced:
        /// unparsable hex becomes "0" and values above 255 become "FF". Otherwise empty text
        /// becomes "0" and valid text is upper-cased, so "a5" becomes "A5" and false is returned,
        /// which lets TextChanged advance focus.
        /// </summary>
        private bool AjustarValor(TextBox box)
        {
            var result = false;
            int valor;
            if (!string.IsNullOrEmpty(box.Text))
            {
                try
                {
                    valor = Convert.ToInt32(box.Text, 16);
                }
                catch (FormatException)
                {
                    valor = 0;
                    box.Text = "0";
                    result = true;
                }

                if (valor > 255)
                {
                    box.Text = "FF";
                    return true;
                }
            }
            else
            {
                box.Text = "0";
            }

            if (!result)
                box.Text = box.Text.ToUpper();

            return result;
        }

        /// <summary>
        /// The sender's index is found by linear search; an empty box never moves focus, so
        /// pressing a separator first cannot skip a byte.
        /// </summary>
        private void _macBox_KeyUp(object sender, KeyEventArgs e)
        {
            var ncaja = 0;
            var length = _cajas.Length;
            if (0 < length)
            {
                while (_cajas[ncaja] != sender)
                {
                    ncaja++;
                    if (ncaja >= length)
                        break;
                }
            }

            if (_cajas[ncaja].Text == string.Empty)
                return;

            if (e.KeyCode != Keys.Space && (e.KeyCode != Keys.Decimal && e.KeyCode != Keys.OemPeriod))
                return;

            int siguiente;
            if (e.Shift)
                siguiente = ncaja - 1;
            else
                siguiente = ncaja + 1;

            if (siguiente < 0 || siguiente > 5)
                return;

            _cajas[siguiente].Focus();
            _cajas[siguiente].SelectAll();
        }

        /// <summary>
        /// Hex digits of either case and control characters such as Backspace pass through; any
        /// other character is swallowed by setting Handled.
        /// </summary>
        private void _macBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!EsCharHex(e.KeyChar))
            {
                if (char.IsControl(e.KeyChar))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Acts only when a box reaches two characters: typing "3F" into index 1 normalizes it and
        /// moves focus to index 2 with its text selected.
        /// </summary>
        private void _macBox_TextChanged(object sender, EventArgs e)
        {
            var textBox = (TextBox)sender;
            if (textBox.Text.Length != 2)
                return;

            var num = 0;
            while (textBox != _cajas[num])
            {
                num++;
                if (num >= 6)
                    break;
            }

            // The index now names the next box; for the last box it becomes 6 and the method
            // returns without normalizing.
            num++;
            if (num > 5)
                return;

            if (!AjustarValor(textBox))
            {
                _cajas[num].Focus();
                _cajas[num].SelectAll();
            }
        }

        private void _macBox_LostFocus(object sender, EventArgs e)
        {
            AjustarValor((TextBox)sender);
        }

        /// <summary>
        /// Needs exactly six parts split on ':', '.' or '-', each hex 0–255, and returns them as
        /// written, so "0:1a:2B:3c:4d:5e" gives "0", "1a" and so on; otherwise null.
        /// </summary>
        private string[] ParseMAC(string str)
        {
            var esValida = true;
            var separadores = new[]
            {
                ':',
                '.',
                '-'
            };
            var partes = str.Split(separadores);
            if (partes.Length == 6)
            {
                var i = 0;
                while (esValida && i < 6)
                {
                    try
                    {
                        var valor = Convert.ToInt32(partes[i], 16);
                        // Base-16 Convert reads eight-digit values with the high bit set as
                        // negative, so the lower bound rejects those too.
                        if (valor < 0 || valor > 255)
                            esValida = false;
                    }
                    catch (Exception)
                    {
                        esValida = false;
                    }

                    i++;
                }

                if (!esValida)
                    return null;

                return partes;
            }

            return null;
        }

        private static bool EsCharHex(char caracter)
        {
            return char.IsDigit(caracter) | caracter == 'A' | caracter == 'a' | (caracter == 'B' | caracter == 'b') | (caracter == 'C' | caracter == 'c') | (caracter == 'D' | caracter == 'd') | (caracter == 'E' | caracter == 'e') | caracter == 'F' | caracter == 'f';
        }

        public bool SetMAC(string cadena)
        {
            var partes = ParseMAC(cadena);
            if (partes != null)
            {
                var i = 0;
                do
                {
                    _cajas[i].Text = partes[i].ToUpper();
                    i++;
                }
                while (i <= 5);
                // Writing two-character parts raises TextChanged, which moves focus along the
                // boxes; focusing the first box afterwards undoes that.
                _cajas[0].Focus();
                _cajas[0].SelectAll();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a box's raw text without normalizing it; the checked cast throws
        /// OverflowException for negative indexes, and indexes above 5 give null.
        /// </summary>
        public string GetMAC(int bloque)
        {
            if (checked((uint)bloque) <= 5U)
                return _cajas[bloque].Text;

            return null;
        }

        /// <summary>
        /// Normalizes all six boxes, then joins them with colons, left-padding single digits: "0",
        /// "1A", "B" yield "00:1A:0B". X2 has no effect on string arguments, so PadLeft gives the
        /// width.
        /// </summary>
        public string GetMAC()
        {
            var i = 0;
            do
            {
                AjustarValor(_cajas[i]);
                i++;
            }
            while (i <= 5);
            return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", _cajas[0].Text.PadLeft(2, '0'), _cajas[1].Text.PadLeft(2, '0'), _cajas[2].Text.PadLeft(2, '0'), _cajas[3].Text.PadLeft(2, '0'), _cajas[4].Text.PadLeft(2, '0'), _cajas[5].Text.PadLeft(2, '0'));
        }

        public int GetMACnum(int bloque)
        {
            if (checked((uint)bloque) <= 5U)
                return Convert.ToInt32(GetMAC(bloque), 16);

            return -1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                try
                {
                    LiberarComponentes();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }
    }
}
