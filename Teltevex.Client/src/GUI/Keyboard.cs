/*
 * Builds an on-screen keyboard from Key controls that never take the focus, so keystrokes reach
 * whichever control keeps it. Each Key raises the static OnSendKey with a SendKeys string.
 * Keyboard rebuilds all its keys whenever the layout, the Enter mode or the shift state changes,
 * tagging each key with its row and width so OnLayout can place them in proportion. Shift is
 * one-shot: pressing a key while shifted brings back the lower-case layout after that key's own
 * click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltevex.Client.TouchGUI;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// A touch button that never takes the focus; a key of the keyboard sends its keys when pressed.
	/// </summary>
	public class Key : Control
	{
		/// <summary>
		/// Null marks a key with nothing to send, such as Shift; OnClick then raises nothing.
		/// </summary>
		private String MySend;
		private Symbols MySymbol;
		private Boolean MyDown = false;
		/// <summary>
		/// Caps the caption font height. The default is so large that the box height usually
		/// decides.
		/// </summary>
		internal Single MaxFontHeight = 1000f;

		/// <summary>
		/// Raised when a key is pressed; the sender is the key's SendKeys string.
		/// </summary>
		public static event SimpleEventHandler OnSendKey;

		internal Key(String NewText, String NewSend, Symbols NewSymbol)
		{
			Text = NewText;
			MySend = NewSend;
			MySymbol = NewSymbol;
			// Not selectable, so a touch leaves the focus in the page input that is to receive the
			// keys.
			SetStyle(ControlStyles.Selectable, false);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}

		internal Symbols Symbol
		{
			get { return MySymbol; }
			set { MySymbol = value; Invalidate(); }
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			MyDown = true;
			Invalidate();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			MyDown = false;
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnClick(EventArgs e)
		{
			// The key string is raised before base.OnClick, so the keys go out before the Click
			// handlers that Keyboard attaches.
			if (MySend != null && OnSendKey != null)
			{
				OnSendKey(MySend);
			}
			base.OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// The box leaves a 1-pixel margin plus room for the shadow, which is the same rounded
			// shape offset by ShadowWidth.
			Rectangle Box = new Rectangle(1, 1, Width - 2 - Style.ShadowWidth, Height - 2 - Style.ShadowWidth);
			if (Box.Width < 2 || Box.Height < 2)
			{
				return;
			}
			Art.FillRoundRectangle(e.Graphics, Art.ShadowBrush, new Rectangle(Box.Left + Style.ShadowWidth, Box.Top + Style.ShadowWidth, Box.Width, Box.Height), Style.DefaultRoundingAmount);
			using (Brush Face = Style.GetForeBrush(Box))
			{
				// A pressed key shows HighlightBrush; the face brush from Style.GetForeBrush is
				// made per box and disposed after use.
				Art.FillRoundRectangle(e.Graphics, MyDown ? Style.HighlightBrush : Face, Box, Style.DefaultRoundingAmount);
			}
			Rectangle TextBox = Box;
			if (MySymbol != Symbols.None)
			{
				Boolean Alone = String.IsNullOrEmpty(Text);
				// With a caption, the symbol takes a square on the left of at most a third of the
				// width; without one, it is centred. Gap trims a fifth of the square from each
				// side, so a 60-pixel square holds a 36-pixel symbol.
				Int32 Side = Math.Min(Box.Height, Alone ? Box.Width : Box.Width / 3);
				Int32 Gap = Side / 5;
				using (System.Drawing.Drawing2D.GraphicsPath Path = Art.GetSymbols(MySymbol, new RectangleF(Box.Left + (Alone ? (Box.Width - Side) / 2 : 0) + Gap, Box.Top + (Box.Height - Side) / 2 + Gap, Side - Gap - Gap, Side - Gap - Gap)))
				{
					e.Graphics.FillPath(Style.SymbolBrush, Path);
				}
				TextBox = new Rectangle(Box.Left + Side, Box.Top, Box.Width - Side, Box.Height);
			}
			if (!String.IsNullOrEmpty(Text) && TextBox.Width > 0)
			{
				// The font starts at 40 per cent of the box height, capped by MaxFontHeight, and
				// DrawTextInMiddle shrinks it further until it fits.
				Art.DrawTextInMiddle(e.Graphics, Text, Math.Min(Box.Height * 0.4f, MaxFontHeight), Style.SymbolBrush, TextBox);
			}
		}
	}

	/// <summary>
	/// The on-screen keyboard shown below pages that take typed input.
	/// </summary>
	public class Keyboard : Control
	{
		private static readonly String[] MyLower = { "1234567890", "qwertyuiop", "asdfghjkl@", "zxcvbnm,.-" };
		private static readonly String[] MyUpper = { "!\"#$%&*()?", "QWERTYUIOP", "ASDFGHJKL'", "ZXCVBNM;:_" };
		private static readonly String[] MyNumbers = { "789", "456", "123", "0.-" };
		private Boolean MySingleLine = true;
		private Boolean MyShift = false;
		private KeyboardTypes MyKeyboardType = KeyboardTypes.OSK;

		/// <summary>A keyboard of the OSK layout.</summary>
		public Keyboard()
		{
			SetStyle(ControlStyles.Selectable, false);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			Build();
		}

		/// <summary>
		/// True when Enter submits a single line (captioned OK), false when it starts a new line.
		/// </summary>
		public Boolean SingleLine
		{
			get { return MySingleLine; }
			set { MySingleLine = value; Build(); }
		}

		/// <summary>
		/// The layout of the keys, as the page's keyboardtype attribute asks.
		/// </summary>
		public KeyboardTypes KeyboardType
		{
			get { return MyKeyboardType; }
			set { MyKeyboardType = value; Build(); }
		}

		private static String ToSend(Char NewChar)
		{
			// Characters with a SendKeys meaning are wrapped in braces so they are sent literally;
			// for example, '+' becomes {+}. All other characters pass through as they are.
			return "+^%~(){}[]".IndexOf(NewChar) >= 0 ? "{" + NewChar + "}" : NewChar.ToString();
		}

		/// <summary>
		/// Makes the keys of the current layout; each row is a list of (key, width in units).
		/// </summary>
		private void Build()
		{
			// The old keys are copied out, removed and disposed before the new set is made. Layout
			// stays suspended until the end, so OnLayout places the new keys once.
			SuspendLayout();
			Control[] Old = new Control[Controls.Count];
			Controls.CopyTo(Old, 0);
			Controls.Clear();
			foreach (Control C in Old)
			{
				C.Dispose();
			}
			Boolean Numeric = MyKeyboardType == KeyboardTypes.Numeric;
			String[] Rows = Numeric ? MyNumbers : (MyShift ? MyUpper : MyLower);
			for (Int32 R = 0; R < Rows.Length; R++)
			{
				// In the text layouts the rows are 12, 11.5, 12, 11.5 and 10 units wide; in the
				// numeric layout they are 5, 3, 5, 3 and 4.
				if (R == 3 && !Numeric)
				{
					Add(R, 1.5f, Word("Shift"), null);
				}
				if (R == 1 && !Numeric)
				{
					Add(R, 1.5f, Word("Tab"), "{TAB}");
				}
				foreach (Char C in Rows[R])
				{
					Add(R, 1f, C.ToString(), ToSend(C));
				}
				if (R == 0)
				{
					Add(R, 2f, Word("Backspace"), "{BACKSPACE}");
				}
				if (R == 2)
				{
					Add(R, 2f, Word(MySingleLine ? "OK" : "Enter"), "{ENTER}");
				}
			}
			// Row 4 always holds Home and End; the 6-unit space bar appears only in the text
			// layouts.
			Add(4, 2f, Word("Home"), "{HOME}");
			if (!Numeric)
			{
				Add(4, 6f, " ", " ");
			}
			Add(4, 2f, Word("End"), "{END}");
			ResumeLayout(false);
			PerformLayout();
		}

		private static String Word(String NewName)
		{
			return Language.Get("Keyboard" + NewName);
		}

		private void Add(Int32 NewRow, Single NewWidth, String NewText, String NewSend)
		{
			Key K = new Key(NewText, NewSend, Symbols.None);
			// Tag stores the row in X and the width in units in Y. OnLayout casts every child's
			// Tag, so only keys made here may be children.
			K.Tag = new PointF(NewRow, NewWidth);
			// Shift gets Shift_Click. While shifted, every sending key also gets Shifted_Click,
			// which drops back to lower case after one character.
			if (NewSend == null)
			{
				K.Click += new EventHandler(Shift_Click);
			}
			else if (MyShift)
			{
				K.Click += new EventHandler(Shifted_Click);
			}
			Controls.Add(K);
		}

		private void Shift_Click(Object Sender, EventArgs e)
		{
			MyShift = !MyShift;
			// Build disposes every key, including the one being clicked, so it is posted with
			// BeginInvoke to run after the click handling ends.
			BeginInvoke(new MethodInvoker(Build));
		}

		private void Shifted_Click(Object Sender, EventArgs e)
		{
			MyShift = false;
			BeginInvoke(new MethodInvoker(Build));
		}

		/// <summary>
		/// Rows share the height; a unit is the width over the widest row, and each row is centred.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			Single[] RowWidth = new Single[5];
			foreach (Control C in Controls)
			{
				PointF P = (PointF)C.Tag;
				RowWidth[(Int32)P.X] += P.Y;
			}
			// Unit is the width divided by the widest of rows 0, 2 and 4, since rows 1 and 3 are
			// never wider in either layout; the floor of 1 prevents division by zero. At 1200
			// pixels over 12 units, a unit is 100 pixels.
			Single Unit = Width / Math.Max(1f, Math.Max(RowWidth[0], Math.Max(RowWidth[2], RowWidth[4])));
			Int32 RowHeight = Height / 5;
			Single[] X = new Single[5];
			for (Int32 R = 0; R < 5; R++)
			{
				// Each row is centred on its own. A row of 11.5 units at 100 pixels per unit
				// starts at x 50.
				X[R] = (Width - RowWidth[R] * Unit) / 2;
			}
			foreach (Control C in Controls)
			{
				PointF P = (PointF)C.Tag;
				Int32 R = (Int32)P.X;
				// Positions are truncated to whole pixels but accumulated as floats, so rounding
				// does not build up along a row.
				C.Bounds = new Rectangle((Int32)X[R], R * RowHeight, (Int32)(P.Y * Unit), RowHeight);
				X[R] += P.Y * Unit;
			}
		}
	}
}
