using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Teltevex.Client.GUI;

namespace Teltevex.Client.TouchGUI
{
	/// <summary>
	/// A hint shown on a container: its text (a ~word is put through Language.Parse) beside a symbol that can flash.
	/// </summary>
	public class Tip : RenderControl
	{
		private Symbols MySymbol = Symbols.None;
		private bool MyFlash = false;
		private bool MyLit = true;
		private int MyTicks = 0;

		/// <summary>Makes a hidden tip.</summary>
		public Tip()
		{
			Visible = false;
		}

		private void Timers_OnTenth(object Sender)
		{
			if (++MyTicks % 5 == 0)
			{
				MyLit = !MyLit;
				Invalidate();
			}
		}

		/// <summary>The symbol beside the text.</summary>
		public Symbols Symbol
		{
			get { return MySymbol; }
			set { MySymbol = value; Invalidate(); }
		}

		/// <summary>Whether the symbol flashes while the tip shows.</summary>
		public bool Flash
		{
			get { return MyFlash; }
			set { MyFlash = value; }
		}

		/// <summary>Shows the tip with its symbol centred on the point and the text to its left.</summary>
		public void Show(int X, int Y)
		{
			int Size = Style.DefaultBarHeight;
			int TextWidth = TextRenderer.MeasureText(Language.Parse(Text ?? ""), Style.GetFont(Size * 0.4f)).Width + Style.DefaultMargin * 2;
			Bounds = new Rectangle(X - Size / 2 - TextWidth, Y - Size / 2, TextWidth + Size, Size);
			MyLit = true;
			Timers.OnTenth -= Timers_OnTenth;
			if (MyFlash) { Timers.OnTenth += Timers_OnTenth; }
			Visible = true;
		}

		/// <summary>Hides the tip.</summary>
		public void Hide()
		{
			Timers.OnTenth -= Timers_OnTenth;
			Visible = false;
		}

		/// <summary>Draws the tip.</summary>
		public override void Render(Graphics Canvas)
		{
			int Size = Height;
			Rectangle Label = new Rectangle(0, Size / 8, Width - Size / 2, Size - Size / 4);
			Art.FillRoundRectangle(Canvas, Style.AlertBrush, Label, 0.5f);
			Art.DrawTextInMiddle(Canvas, Language.Parse(Text), Size * 0.4f, Style.AlertTextBrush, new Rectangle(Style.DefaultMargin / 2, Label.Top, Width - Size - Style.DefaultMargin, Label.Height));
			Rectangle Round = new Rectangle(Width - Size, 0, Size - 1, Size - 1);
			using (Brush Fore = Style.GetForeBrush(Round)) { Canvas.FillEllipse(Fore, Round); }
			if (MyLit || !MyFlash)
			{
				using (GraphicsPath Path = Art.GetSymbols(MySymbol, RectangleF.Inflate(Round, -Size / 5f, -Size / 5f)))
				{
					Canvas.FillPath(Style.SymbolBrush, Path);
				}
			}
			base.Render(Canvas);
		}
	}
}
