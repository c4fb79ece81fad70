using System;
using System.Drawing;
using System.Windows.Forms;

namespace ODUI.Controls
{
	/// <summary>
	/// A label that can change its font and color while the mouse is over it, while it is selected
	/// and while it is disabled, draw its text a second time as a shadow, and fade. A null font or
	/// a Transparent color means "not set": the plain Font or ForeColor is used.
	/// </summary>
	public class CustomLabel : Label
	{
		const int WM_NCHITTEST = 0x0084;
		const int HTTRANSPARENT = -1;

		bool _DrawDouble = false;
		Point _DrawDoubleOffset = new Point(0, 0);
		double _DrawDoubleOpacity = 1;
		Font _FontMouseover = null, _FontSelected = null;
		Color _ForeColorDisabled = Color.Transparent, _ForeColorMouseover = Color.Transparent, _ForeColorSelected = Color.Transparent;
		double _Opacity = 1;
		bool _Selected = false;
		bool MouseOver = false;

		/// <summary>
		/// Draws the text a second time, at DrawDoubleOffset and DrawDoubleOpacity, beneath it.
		/// </summary>
		public bool DrawDouble
		{
			get { return _DrawDouble; }
			set { _DrawDouble = value; Invalidate(); }
		}

		public Point DrawDoubleOffset
		{
			get { return _DrawDoubleOffset; }
			set { _DrawDoubleOffset = value; Invalidate(); }
		}

		public double DrawDoubleOpacity
		{
			get { return _DrawDoubleOpacity; }
			set { _DrawDoubleOpacity = value; Invalidate(); }
		}

		public Font FontMouseover
		{
			get { return _FontMouseover; }
			set { _FontMouseover = value; Invalidate(); }
		}

		public Font FontSelected
		{
			get { return _FontSelected; }
			set { _FontSelected = value; Invalidate(); }
		}

		public Color ForeColorDisabled
		{
			get { return _ForeColorDisabled; }
			set { _ForeColorDisabled = value; Invalidate(); }
		}

		public Color ForeColorMouseover
		{
			get { return _ForeColorMouseover; }
			set { _ForeColorMouseover = value; Invalidate(); }
		}

		public Color ForeColorSelected
		{
			get { return _ForeColorSelected; }
			set { _ForeColorSelected = value; Invalidate(); }
		}

		/// <summary>
		/// From 0 (invisible) to 1.
		/// </summary>
		public double Opacity
		{
			get { return _Opacity; }
			set { _Opacity = value; Invalidate(); }
		}

		/// <summary>
		/// When set, the mouse passes through the label to what is beneath it.
		/// </summary>
		public bool PassThroughMouseMessages { get; set; }

		public bool Selected
		{
			get { return _Selected; }
			set { _Selected = value; Invalidate(); }
		}

		/// <summary>
		/// The font the text is drawn in now.
		/// </summary>
		public Font FontShown
		{
			get
			{
				if (_Selected && _FontSelected != null)
					return _FontSelected;
				if (MouseOver && _FontMouseover != null)
					return _FontMouseover;
				return Font;
			}
		}

		/// <summary>
		/// The color the text is drawn in now.
		/// </summary>
		public Color ForeColorShown
		{
			get
			{
				if (!Enabled && _ForeColorDisabled != Color.Transparent)
					return _ForeColorDisabled;
				if (_Selected && _ForeColorSelected != Color.Transparent)
					return _ForeColorSelected;
				if (MouseOver && _ForeColorMouseover != Color.Transparent)
					return _ForeColorMouseover;
				return ForeColor;
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			MouseOver = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			MouseOver = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Color color = ForeColorShown;
			int alpha = (int)Math.Round(color.A * Math.Max(0, Math.Min(1, _Opacity)));
			using (StringFormat format = new StringFormat())
			{
				// ContentAlignment has one bit a cell, four bits a row: the bit's place gives the
				// column (place % 4) and the row (place / 4).
				int align = (int)Math.Log((int)TextAlign, 2);
				format.Alignment = (StringAlignment)(align % 4);
				format.LineAlignment = (StringAlignment)(align / 4);
				if (AutoEllipsis)
					format.Trimming = StringTrimming.EllipsisCharacter;
				if (_DrawDouble)
				{
					Rectangle shadow = ClientRectangle;
					shadow.Offset(_DrawDoubleOffset);
					using (SolidBrush brush = new SolidBrush(Color.FromArgb((int)Math.Round(alpha * Math.Max(0, Math.Min(1, _DrawDoubleOpacity))), color)))
						e.Graphics.DrawString(Text, FontShown, brush, shadow, format);
				}
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, color)))
					e.Graphics.DrawString(Text, FontShown, brush, ClientRectangle, format);
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCHITTEST && PassThroughMouseMessages && !DesignMode)
			{
				m.Result = (IntPtr)HTTRANSPARENT;
				return;
			}
			base.WndProc(ref m);
		}
	}
}
