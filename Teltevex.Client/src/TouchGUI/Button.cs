using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Teltevex.Client.GUI;

namespace Teltevex.Client.TouchGUI
{
	/// <summary>
	/// A round touch button at the left of its bounds, showing a symbol (and its text beside it); raises OnClick when pressed and released on it.
	/// </summary>
	public class Button : RenderControl
	{
		private Symbols MySymbol = Symbols.None;
		private int MyOffset = 0;
		private ButtonAlignments MyAlignment = ButtonAlignments.Left;
		private bool MyPressed = false;

		/// <summary>Raised when the button is pressed.</summary>
		public event SimpleEventHandler OnClick;

		/// <summary>The symbol on the button.</summary>
		public Symbols Symbol
		{
			get { return MySymbol; }
			set { MySymbol = value; Invalidate(); }
		}

		/// <summary>How far the symbol is moved right, in percent of the button, to look centred.</summary>
		public int Offset
		{
			get { return MyOffset; }
			set { MyOffset = value; }
		}

		/// <summary>Where the round button sits in its bounds (always at the left).</summary>
		public ButtonAlignments ButtonAlignment
		{
			get { return MyAlignment; }
			set { MyAlignment = value; }
		}

		/// <summary>Draws the button.</summary>
		public override void Render(Graphics Canvas)
		{
			int Size = Math.Min(Width, Height) - Style.ShadowWidth;
			if (Size < 4) { return; }
			Rectangle Face = new Rectangle(0, (Height - Size) / 2, Size, Size);
			if (MyPressed) { Face.Offset(Style.ShadowWidth, Style.ShadowWidth); }
			else { Canvas.FillEllipse(Art.ShadowBrush, new Rectangle(Face.Left + Style.ShadowWidth, Face.Top + Style.ShadowWidth, Size, Size)); }
			Canvas.FillEllipse(Style.ButtonBorderBrush, Face);
			int Border = Math.Max(1, Size * Style.GetButtonBorderWidth(4) / 100);
			Rectangle Inner = Rectangle.Inflate(Face, -Border, -Border);
			using (Brush Fore = Style.ButtonStyle == ButtonStyles.Analog ? Style.GetForeBrush(Inner) : new SolidBrush(Style.ForegroundColor))
			{
				Canvas.FillEllipse(Fore, Inner);
			}
			int Gap = Size / 4;
			using (GraphicsPath Path = Art.GetSymbols(MySymbol, new RectangleF(Face.Left + Gap + Size * MyOffset / 100f, Face.Top + Gap, Size - Gap - Gap, Size - Gap - Gap)))
			{
				Canvas.FillPath(Style.SymbolBrush, Path);
			}
			if (!string.IsNullOrEmpty(Text))
			{
				Art.DrawTextInMiddleLeft(Canvas, Language.Parse(Text), Size * 0.5f, Style.TextBrush, new Rectangle(Face.Right + Style.DefaultMargin / 2, 0, Width - Face.Right - Style.DefaultMargin / 2, Height));
			}
			base.Render(Canvas);
		}

		internal override void Press()
		{
			MyPressed = true;
			Invalidate();
		}

		internal override void Release(bool Inside)
		{
			MyPressed = false;
			Invalidate();
			if (Inside)
			{
				Sounds.Play(SoundEvents.Click);
				if (OnClick != null) { OnClick(this); }
			}
		}
	}
}
