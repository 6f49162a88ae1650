/*
 * A flat button that paints itself: a vertical gradient background and border chosen by hover and
 * press state, a small access-key label in the top-left corner, and the button text below or
 * beside it. The mouse overrides keep the isMouseOver and isMouseDown flags current and
 * invalidate, so OnPaint redraws with the new state. In design mode the flags are not touched.
 * AccessKey only affects what is drawn here.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Albenor.Common.Update.Source
{
	internal class CommandButton : Button
	{
		/// <summary>
		/// Set on mouse down and cleared on mouse up. While it is set, OnMouseMove keeps
		/// isMouseOver in step with the cursor position, so the pressed look follows the pointer.
		/// </summary>
		private bool isMouseDown = false;
		private bool isMouseOver = false;
		private Keys accessKey = Keys.None;

		public CommandButton()
		{
			// Buttons sind normalerweise 'selectable', da sie das Focus haben können.
			// Diese hat aber keinen Fokus, sondern wird durch bestimmte Key-Events in UpdateForm bereitgestellt.
			SetStyle(ControlStyles.Selectable, false);
		}

		#region Public Properties

		/// <summary>
		/// Setting a new key invalidates the control so the corner label is redrawn.
		/// </summary>
		public Keys AccessKey
		{
			get { return this.accessKey; }
			set
			{
				this.accessKey = value;
				this.Invalidate();
			}
		}

		#endregion

		#region Protected Methods



		protected override void OnMouseEnter(EventArgs e)
		{
			if (!this.DesignMode)
			{
				isMouseOver = true;
				this.Invalidate();
			}

			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!this.DesignMode)
			{
				isMouseOver = false;
				this.Invalidate();
			}

			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Only while the button is held does the cursor position decide isMouseOver. Invalidation
		/// happens only when the inside/outside state actually changes, not on every move.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs mevent)
		{
			if (!this.DesignMode)
			{
				if (this.isMouseDown)
				{
					Rectangle bounds = this.ClientRectangle;
					if (this.isMouseOver != bounds.Contains(mevent.X, mevent.Y))
					{
						this.isMouseOver = !this.isMouseOver;
						this.Invalidate();
					}
				}
			}

			base.OnMouseMove(mevent);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			if (!this.DesignMode)
			{
				this.isMouseDown = true;
				this.Invalidate();
			}

			base.OnMouseDown(mevent);
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			if (!this.DesignMode)
			{
				this.isMouseDown = false;
				this.Invalidate();
			}

			base.OnMouseUp(mevent);
		}

		/// <summary>
		/// Custom drawing is skipped when the client size is 0 x 0.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);

			if (!this.ClientSize.IsEmpty)
			{
				// Hintergrund zeichnen.
				this.OnPaintBackground(pevent);

				// Vordergrund zeichnen.
				this.OnPaintForeground(pevent);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Size clientSize = this.ClientSize;
			// Width and height are reduced by one so DrawRectangle's outline stays inside the
			// control. For example, a 75 x 23 button gives a rectangle of 0,0,74,22.
			Rectangle rect = new Rectangle(0, 0, clientSize.Width - 1, clientSize.Height - 1);

			Brush brush = null;
			try
			{
				Pen pen;
				// There are three looks. Hover and pressed goes from selection-light to the
				// pressed color. Hover alone goes from selection-light to the selection color.
				// Otherwise the gradient runs from control-light to control with a darker border.
				if (this.isMouseOver)
				{
					pen = SystemPens.ControlText;

					if (this.isMouseDown)
					{
						brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, NetSystemColors.SelectionColorLight, NetSystemColors.PressedColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
					}
					else
					{
						brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, NetSystemColors.SelectionColorLight, NetSystemColors.SelectionColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
					}
				}
				else
				{
					pen = SystemPens.ControlDark;
					brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, SystemColors.ControlLightLight, SystemColors.Control, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
				}

				pevent.Graphics.FillRectangle(brush, rect);
				pevent.Graphics.DrawRectangle(pen, rect);
			}
			finally
			{
				// The brush is created inside try, so it is disposed even if drawing throws. The
				// pens are system pens and are not disposed.
				if (brush != null)
				{
					brush.Dispose();
				}
			}
		}

		protected virtual void OnPaintForeground(PaintEventArgs pevent)
		{
			Size clientSize = this.ClientSize;
			Rectangle rect = new Rectangle(0, 0, clientSize.Width - 1, clientSize.Height - 1);

			using (StringFormat foreformat = new StringFormat())
			{                
				// Beschleunigungsschlüssel zeichnen.
				int accessKeyOffset;
				// The access key is drawn first with a default StringFormat, which places it at
				// the top left. Its measured height becomes the offset for multi-line text.
				using (Font accessKeyFont = new Font("Tahoma", 7.0F, FontStyle.Bold, GraphicsUnit.Point))
				{
					string accessKey;
					switch (this.accessKey)
					{
						case Keys.None:
							accessKey = " "; // Whitespace beachtet Anzeige im Designer.
							break;
						case Keys.Escape:
							accessKey = "ESC";
							break;
						default:
							accessKey = this.accessKey.ToString();
							break;
					}

					SizeF accessKeySize = pevent.Graphics.MeasureString(accessKey, accessKeyFont, new SizeF(rect.Width, rect.Height), foreformat);
					pevent.Graphics.DrawString(accessKey, accessKeyFont, SystemBrushes.ControlDarkDark, rect, foreformat);
					// For example, a measured height of 11.6 gives an offset of 11.
					accessKeyOffset = (int)Math.Floor(accessKeySize.Height);
				}

				// Text zeichnen.
				foreformat.Alignment = StringAlignment.Center;
				// With HotkeyPrefix.Show, a character marked with an ampersand is drawn underlined
				// instead of the ampersand being printed.
				foreformat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				int charFitted, linesFilled;
				SizeF textSize = pevent.Graphics.MeasureString(this.Text, this.Font, new SizeF(rect.Width, rect.Height), foreformat, out charFitted, out linesFilled);
				// Zero or one line is centered vertically over the whole button. Two lines start
				// below the access-key label. More lines also get the layout height cut to two
				// line heights. For example, 3 lines with a total height of 42 give 14 per line
				// and a height of 28, so the rest is clipped.
				switch (linesFilled)
				{
					case 0:
					case 1:
						foreformat.LineAlignment = StringAlignment.Center;
						break;
					case 2:
						rect.Y += accessKeyOffset;
						break;
					default:
						rect.Y += accessKeyOffset;
						rect.Height = 2 * (int)Math.Ceiling(textSize.Height / linesFilled);
						break;
				}

				// A disabled button draws its text in InactiveCaption instead of ForeColor.
				using (Brush foreBrush = new SolidBrush(this.Enabled ? this.ForeColor : SystemColors.InactiveCaption))
				{
					pevent.Graphics.DrawString(this.Text, this.Font, foreBrush, rect, foreformat);
				}
			}
		}

		#endregion
	}
}
