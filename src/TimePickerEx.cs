/*
 * A WinForms user control for entering a time of day in three two-digit text boxes for hours,
 * minutes and seconds, with a trackbar panel that appears above the control while one of the boxes
 * is active. The time lives in _horas, _minutos and _segundos. RecopilaDatos pulls those fields
 * from the box text, and AjustarDatos clamps them and writes them back to the boxes and the
 * trackbar. Focusing or clicking a box opens the trackbar panel set up for that field. Moving the
 * trackbar updates the field and raises ValueChanged, as does leaving a box. _editandoTrackbar
 * mutes the trackbar handler while code sets its value, and OnPaint draws the colons between the
 * boxes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace Extended
{
	public partial class TimePickerEx : UserControl
	{
		
		/// <summary>
		/// Selector states kept in _estadoSelector; SELECTOR_NONE means the panel is not shown and
		/// not attached to the form.
		/// </summary>
		const sbyte SELECTOR_NONE=0;
		const sbyte SELECTOR_HORAS=1;
		const sbyte SELECTOR_MINUTOS=2;
		const sbyte SELECTOR_SEGUNDOS=3;

		/// <summary>
		/// Raised after a trackbar move and after a box loses focus; the property setters do not
		/// raise it themselves.
		/// </summary>
		public event EventHandler ValueChanged;
		
		public ushort _horas;
		public ushort _minutos;
		public ushort _segundos;
		public sbyte _estadoSelector;

		public TextBox _tBoxHoras;
		public TextBox _tBoxMinutos;
		public TextBox _tBoxSegundos;
		public Panel _panelSelector;
		public TrackBar _trackSelector;
		public Label _lbInicioSelector;
		public Label _lbFinSelector;

		/// <summary>
		/// True while the pointer moves over the trackbar, so that a box losing focus to the
		/// trackbar does not close the panel under the mouse.
		/// </summary>
		public bool _usandoSelector;
		/// <summary>
		/// Set around every programmatic write to the trackbar so OnSelectorValueChanged ignores it
		/// instead of treating it as a user move.
		/// </summary>
		public bool _editandoTrackbar;

		public TimePickerEx()
		{
			this.InitializeComponent();

			this._horas = 0;
			this._minutos = 0;
			this._segundos = 0;

			this._tBoxHoras.Text = "00";
			this._tBoxMinutos.Text = "00";
			this._tBoxSegundos.Text = "00";

			this._editandoTrackbar = false;

			this._estadoSelector = SELECTOR_NONE;

			// Pins the range labels to the panel's bottom-left and bottom-right corners, under the
			// trackbar.
			this._lbFinSelector.Location = new Point(_panelSelector.Width - this._lbFinSelector.Width, _panelSelector.Height - this._lbFinSelector.Height);
			this._lbInicioSelector.Location = new Point(0, _panelSelector.Height - this._lbInicioSelector.Height);
			this._lbFinSelector.Anchor = AnchorStyles.Bottom;
			this._lbInicioSelector.Anchor = AnchorStyles.Bottom;

			this._lbInicioSelector.BringToFront();
			this._lbFinSelector.BringToFront();

			// GotFocus and Click both open the selector, so clicking a box that already has focus
			// still shows the panel.
			this._tBoxHoras.GotFocus += new EventHandler(this._tBox_GotFocus);
			this._tBoxMinutos.GotFocus += new EventHandler(this._tBox_GotFocus);
			this._tBoxSegundos.GotFocus += new EventHandler(this._tBox_GotFocus);

			// Losing focus commits the typed text into the fields before the panel is hidden.
			this._tBoxHoras.LostFocus += new EventHandler(this._tBox_LostFocus);
			this._tBoxMinutos.LostFocus += new EventHandler(this._tBox_LostFocus);
			this._tBoxSegundos.LostFocus += new EventHandler(this._tBox_LostFocus);

			// KeyPress filters out non-digit characters, and KeyUp caps the value and mirrors it
			// to the trackbar as the user types.
			this._tBoxHoras.KeyPress += new KeyPressEventHandler(this._tBox_KeyPress);
			this._tBoxMinutos.KeyPress += new KeyPressEventHandler(this._tBox_KeyPress);
			this._tBoxSegundos.KeyPress += new KeyPressEventHandler(this._tBox_KeyPress);

			this._tBoxHoras.KeyUp += new KeyEventHandler(this._tBox_KeyUp);
			this._tBoxMinutos.KeyUp += new KeyEventHandler(this._tBox_KeyUp);
			this._tBoxSegundos.KeyUp += new KeyEventHandler(this._tBox_KeyUp);

			this._tBoxHoras.Click += new EventHandler(this._tBox_Click);
			this._tBoxMinutos.Click += new EventHandler(this._tBox_Click);
			this._tBoxSegundos.Click += new EventHandler(this._tBox_Click);

			this._trackSelector.ValueChanged += new EventHandler(this._trackSelector_ValueChanged);
			this._trackSelector.MouseMove += new MouseEventHandler(this._trackSelector_MouseMove);
			this._trackSelector.MouseLeave += new EventHandler(this._trackSelector_MouseLeave);
		}
		/// <summary>
		/// The selector panel is built here but not added to this control; MostrarSelector attaches
		/// it to the top-level form so it can draw outside the control's bounds.
		/// </summary>
		public void InitializeComponent()
		{
			this._tBoxHoras = new System.Windows.Forms.TextBox();
			this._tBoxMinutos = new System.Windows.Forms.TextBox();
			this._tBoxSegundos = new System.Windows.Forms.TextBox();
			this._trackSelector = new System.Windows.Forms.TrackBar();
			this._panelSelector = new System.Windows.Forms.Panel();
			this._lbInicioSelector = new System.Windows.Forms.Label();
			this._lbFinSelector = new System.Windows.Forms.Label();
			this.SuspendLayout();

			this._tBoxHoras.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._tBoxHoras.Location = new System.Drawing.Point(25, 5);
			this._tBoxHoras.MaxLength = 3;
			this._tBoxHoras.Name = "_tBoxHoras";
			this._tBoxHoras.Size = new System.Drawing.Size(30, 20);
			this._tBoxHoras.TabIndex = 0;
			this._tBoxHoras.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this._tBoxHoras.MaxLength = 2;
			this._tBoxHoras.Anchor = AnchorStyles.None;

			this._tBoxMinutos.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._tBoxMinutos.Location = new System.Drawing.Point(65, 5);
			this._tBoxMinutos.MaxLength = 3;
			this._tBoxMinutos.Name = "_tBoxMinutos";
			this._tBoxMinutos.Size = new System.Drawing.Size(30, 20);
			this._tBoxMinutos.TabIndex = 1;
			this._tBoxMinutos.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this._tBoxMinutos.MaxLength = 2;
			this._tBoxMinutos.Anchor = AnchorStyles.None;

			this._tBoxSegundos.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._tBoxSegundos.Location = new System.Drawing.Point(105, 5);
			this._tBoxSegundos.MaxLength = 3;
			this._tBoxSegundos.Name = "_tBoxSegundos";
			this._tBoxSegundos.Size = new System.Drawing.Size(30, 20);
			this._tBoxSegundos.TabIndex = 2;
			this._tBoxSegundos.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this._tBoxSegundos.MaxLength = 2;
			this._tBoxSegundos.Anchor = AnchorStyles.None;

			this._panelSelector.Name = "_panelSelector";
			this._panelSelector.Size = new System.Drawing.Size(160, 40);
			this._panelSelector.BorderStyle = BorderStyle.FixedSingle;
			this._panelSelector.Controls.Add(this._lbInicioSelector);
			this._panelSelector.Controls.Add(this._lbFinSelector);
			this._panelSelector.Controls.Add(this._trackSelector);
			this._panelSelector.Visible = false;

			this._trackSelector.Name = "_trackSelector";
			this._trackSelector.Size = new System.Drawing.Size(160, 30);
			this._trackSelector.Minimum = 0;
			this._lbFinSelector.Text = "59";

			this._lbInicioSelector.AutoSize = true;
			this._lbInicioSelector.Name = "_lbInicioSelector";
			this._lbInicioSelector.Text = "0";

			this._lbFinSelector.AutoSize = true;
			this._lbFinSelector.Name = "_lbFinSelector";

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "TimePickerEx";
			this.Size = new System.Drawing.Size(160, 30);
			this.Controls.Add(this._tBoxSegundos);
			this.Controls.Add(this._tBoxHoras);
			this.Controls.Add(this._tBoxMinutos);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public int Hora
		{
			// Rereads the boxes first, so text typed but not yet committed by a focus change is
			// included.
			get
			{
				this.RecopilaDatos();
				return this._horas;
			}
			set
			{
				// A negative value wraps in the ushort cast and is then clamped, so -1 becomes
				// 65535 and then 23.
				this._horas = (ushort)value;
				this.AjustarDatos();
			}
		}
		public int Minuto
		{
			get
			{
				this.RecopilaDatos();
				return this._minutos;
			}
			set
			{
				this._minutos = (ushort)value;
				this.AjustarDatos();
			}
		}
		public int Segundo
		{
			get
			{
				this.RecopilaDatos();
				return this._segundos;
			}
			set
			{
				this._segundos = (ushort)value;
				this.AjustarDatos();
			}
		}
		public TimeSpan Value
		{
			get
			{
				this.RecopilaDatos();
				return new TimeSpan(this._horas, this._minutos, this._segundos);
			}
			set
			{
				// The comparison goes through the getter, so the boxes are read first, and nothing
				// is rewritten when the time already matches.
				if (this.Value != value)
				{
					// Only the Hours, Minutes and Seconds components are kept; a span of
					// 1.02:03:04 is stored as 02:03:04.
					this._horas = (ushort)value.Hours;
					this._minutos = (ushort)value.Minutes;
					this._segundos = (ushort)value.Seconds;
					this.AjustarDatos();
				}
			}
		}


		/// <summary>
		/// Muestra el selector del campo numérico deseado debajo del cuadro seleccionado.
		/// </summary>
		/// <param name="modo">Campo numérico a mostrar. (SELECTOR_NONE,SELECTOR_HORAS, SELECTOR_MINUTOS, SELECTOR_SEGUNDOS)</param>
		/// <param name="valor">Valor actual del campo seleccionado.</param>
		public void MostrarSelector(sbyte modo, int valor)
		{
			// Asking for the mode already shown does nothing, not even resyncing the trackbar
			// value.
			if (this._estadoSelector != modo)
			{
				switch (modo)
				{
					case SELECTOR_HORAS:
						this._trackSelector.Maximum = 23;
						this._lbFinSelector.Text = "23";
						this._trackSelector.TickFrequency = 2;
						break;

					case SELECTOR_MINUTOS:
						this._trackSelector.Maximum = 59;
						this._lbFinSelector.Text = "59";
						this._trackSelector.TickFrequency = 5;
						break;

					case SELECTOR_SEGUNDOS:
						this._trackSelector.Maximum = 59;
						this._lbFinSelector.Text = "59";
						this._trackSelector.TickFrequency = 5;
						break;

					// SELECTOR_NONE or any unknown mode leaves the panel and state untouched.
					default:
						return;
				}

				// The guard stops this write from reaching the fields and raising ValueChanged.
				this._editandoTrackbar = true;
				this._trackSelector.Value = valor;
				this._editandoTrackbar = false;

				// The panel is attached and positioned only when it was hidden, so switching
				// between boxes keeps its place.
				if (this._estadoSelector == SELECTOR_NONE)
				{
					this.TopLevelControl.Controls.Add(this._panelSelector);
					// Location is in parent coordinates, so it goes to screen and then to form
					// coordinates. A control at (10,100) on the form puts the 40-pixel panel at
					// (10,60), right above it.
					Point pto = this.Parent.PointToScreen(this.Location);
					Point pto2 = this.TopLevelControl.PointToClient(pto);
					Point posSelector = new Point(pto2.X, pto2.Y - this._panelSelector.Height);
					_panelSelector.Location = posSelector;
					this._panelSelector.Visible = true;
					this._panelSelector.BringToFront();
				}

				this._estadoSelector = modo;				
			}
		}
		public void OcultarSelector()
		{
			// The panel stays open while the pointer is on the trackbar, and nothing is done when
			// it is already hidden.
			if ((!this._usandoSelector) && (_estadoSelector != SELECTOR_NONE))
			{
				this._panelSelector.Visible = false;
				this.TopLevelControl.Controls.Remove(this._panelSelector);
				this._estadoSelector = SELECTOR_NONE;
			}
		}

		private void _tBox_GotFocus(object sender, System.EventArgs e)
		{
			this.OnTimeBoxGotFocus((TextBox)sender);
		}
		private void _tBox_LostFocus(object sender, System.EventArgs e)
		{
			this.OnTimeBoxValueChanged((TextBox)sender);
			this.OcultarSelector();
		}
		private void _tBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.OnTextBoxKeyPress(e);
		}
		private void _tBox_KeyUp(object sender, KeyEventArgs e)
		{
			this.OnTextBoxKeyUp((TextBox)sender, e);
		}
		private void _trackSelector_ValueChanged(object sender, EventArgs e)
		{
			this.OnSelectorValueChanged();
		}
		private void _trackSelector_MouseMove(object sender, MouseEventArgs e)
		{
			this.OnMouseHoverSelector();
		}
		private void _trackSelector_MouseLeave(object sender, EventArgs e)
		{
			this.OnMouseLeaveSelector();
		}
		private void _tBox_Click(object sender, EventArgs e)
		{
			OnTimeBoxGotFocus((TextBox)sender);
		}

		public void RecopilaDatos()
		{
			// Each field is parsed on its own. Text that is not a number, such as an empty box,
			// leaves that field's previous value, and "75" in minutes becomes 59.
			try
			{
				ushort minutos = Convert.ToUInt16(this._tBoxMinutos.Text);
				minutos = Math.Min(minutos,(ushort)59);
				minutos = Math.Max(minutos,(ushort)0);
				this._minutos = minutos;
			}
			catch (FormatException)
			{
			}

			try
			{
				ushort segundos = Convert.ToUInt16(this._tBoxSegundos.Text);
				segundos = Math.Min(segundos,(ushort)59);
				segundos = Math.Max(segundos,(ushort)0);
				this._segundos = segundos;
			}
			catch (FormatException)
			{
			}

			try
			{
				ushort horas = Convert.ToUInt16(this._tBoxHoras.Text);
				horas = Math.Min(horas,(ushort)23);
				horas = Math.Max(horas,(ushort)0);
				this._horas = horas;
			}
			catch (FormatException)
			{
			}
		}
		public void AjustarDatos()
		{
			// Clamps the fields, then formats them with two digits, so 7 is shown as "07".
			this._horas = Math.Min(this._horas,(ushort)23);
			this._minutos = Math.Min(this._minutos,(ushort)59);
			this._segundos = Math.Min(this._segundos,(ushort)59);
			this._horas = Math.Max(this._horas,(ushort)0);
			this._minutos = Math.Max(this._minutos,(ushort)0);
			this._segundos = Math.Max(this._segundos,(ushort)0);
			this._tBoxHoras.Text = String.Format("{0:D2}",this._horas);
			this._tBoxMinutos.Text = String.Format("{0:D2}",this._minutos);
			this._tBoxSegundos.Text = String.Format("{0:D2}",this._segundos);
			// This write is not guarded: if it moves the trackbar, OnSelectorValueChanged copies
			// the value back and raises ValueChanged.
			switch (this._estadoSelector)
			{
				case SELECTOR_HORAS:
					this._trackSelector.Value = this._horas;
					break;

				case SELECTOR_MINUTOS:
					this._trackSelector.Value = this._minutos;
					break;

				case SELECTOR_SEGUNDOS:
					this._trackSelector.Value = this._segundos;
					break;
			}
		}

		public void OnSelectorValueChanged()
		{
			// Skipped during programmatic writes; otherwise the active field and its box follow
			// the trackbar, and ValueChanged is raised.
			if (!this._editandoTrackbar)
			{
				switch (this._estadoSelector)
				{
					case SELECTOR_HORAS:
						this._horas = (ushort)this._trackSelector.Value;
						this._tBoxHoras.Text =this._trackSelector.Value.ToString("D2");
						break;

					case SELECTOR_MINUTOS:
						this._minutos = (ushort)this._trackSelector.Value;
						this._tBoxMinutos.Text = this._trackSelector.Value.ToString("D2");
						break;

					case SELECTOR_SEGUNDOS:
						this._segundos = (ushort)this._trackSelector.Value;
						this._tBoxSegundos.Text = this._trackSelector.Value.ToString("D2");
						break;

					default:
						return;
				}
				if (this.ValueChanged != null) this.ValueChanged(this,new EventArgs());
			}
		}
		public void OnTextBoxKeyPress(KeyPressEventArgs e)
		{
			bool isCtrl = Char.IsControl(e.KeyChar);
			bool isDigit = Char.IsDigit(e.KeyChar);

			// Only digits and control characters such as Backspace reach the box; everything else
			// is swallowed.
			e.Handled = ((!isDigit) && (!isCtrl));
		}
		public void OnTextBoxKeyUp(TextBox sender, KeyEventArgs e)
		{
			// An empty or unparsable box counts as 0 for the trackbar.
			int valor = 0;
			try
			{
				valor = Convert.ToInt32(sender.Text);
			}
			catch (FormatException )
			{
				valor = 0;
			}

			int maxValue;
			// The hour box is capped at 23 and the others at 59, so typing "75" in minutes
			// rewrites the box to "59".
			if (sender == _tBoxHoras)
				maxValue = 23;
			else maxValue = 59;

			if (maxValue < valor)
			{
				valor = maxValue;
				sender.Text = String.Format("{0:D2}", maxValue);
			}

			// Only the trackbar moves here; the fields change when the box loses focus.
			this._editandoTrackbar = true;
			this._trackSelector.Value = valor;
			this._editandoTrackbar = false;
		}
		public void OnMouseHoverSelector()
		{
			this._usandoSelector = true;
		}
		public void OnMouseLeaveSelector()
		{
			// Hides the panel as soon as the pointer leaves the trackbar, whichever box has focus.
			this._usandoSelector = false;
			this.OcultarSelector();
		}

		public DateTime GetDateTime()
		{
			// Today's date combined with the control's time; each property getter rereads the
			// boxes.
			DateTime tmpDate = DateTime.Now;
			return new DateTime(tmpDate.Year, tmpDate.Month, tmpDate.Day,this.Hora,this.Minuto,this.Segundo);
		}
		public void SetDateTime(int h,int m, int s)
		{
			// Any component out of range makes the whole call a no-op instead of being clamped.
			if ((h>=0) && (h<=23) && (m >= 0) && (m <= 59) && (s>=0) && (s<=59))
			{
				this._horas = (ushort)h;
				this._minutos = (ushort)m;
				this._segundos = (ushort)s;

				this.AjustarDatos();
			}
		}
		public void SetDateTime(DateTime src)
		{
			// Goes through the property setters, so AjustarDatos runs once for each component.
			this.Hora = src.Hour;
			this.Minuto = src.Minute;
			this.Segundo = src.Second;
		}
		public void OnCambioValores()
		{
			this.AjustarDatos();
			if (this.ValueChanged != null) this.ValueChanged(this,new EventArgs());
		}
		public void OnTimeBoxGotFocus(TextBox sender)
		{
			// Reads the boxes first so the trackbar opens at the value currently shown.
			this.RecopilaDatos();
			if (sender == this._tBoxHoras)
				this.MostrarSelector(SELECTOR_HORAS, this._horas);
			else if (sender == this._tBoxMinutos)
				this.MostrarSelector(SELECTOR_MINUTOS, this._minutos);
			else if (sender == this._tBoxSegundos)
				this.MostrarSelector(SELECTOR_SEGUNDOS, this._segundos);
		}
		public void OnTimeBoxValueChanged(TextBox sender)
		{
			this.RecopilaDatos();
			this.OnCambioValores();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// Draws a bold colon centred in each gap between boxes; with the hour box ending at
			// x=55 and minutes starting at 65, the gap is 10 pixels wide.
			Graphics g = e.Graphics;
			using (StringFormat sf = new StringFormat())
			{
				base.OnPaint(e);
				RectangleF rect = new RectangleF();
				Font fuente = new Font(this.Font, FontStyle.Bold);
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;

				rect.Location = new PointF(this._tBoxHoras.Right, this._tBoxHoras.Top);
				rect.Width = this._tBoxMinutos.Left - this._tBoxHoras.Right;
				rect.Height = this._tBoxMinutos.Height;

				g.DrawString(":", fuente, Brushes.Black, rect, sf);

				rect.Location = new PointF(this._tBoxMinutos.Right, this._tBoxMinutos.Top);
				rect.Width = this._tBoxSegundos.Left - this._tBoxMinutos.Right;

				g.DrawString(":", fuente, Brushes.Black, rect, sf);
			}
		}
	}
}
