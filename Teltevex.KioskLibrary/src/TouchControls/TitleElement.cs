/*
 * Lays out and draws a title. Measure wraps the text to the given width less two margins and
 * stores both the text size and the bar size. Render then reads those stored sizes, so Measure
 * must run before each Render. On screen the text sits on a rounded bar in the title brush; when
 * printing, the bar is left out and the text is drawn in black.
 */
using System;
using System.Xml;
using System.Drawing;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// A title: its text on a bar in the title style across the width it is given. On paper only
	/// the text is printed, in black.
	/// </summary>
	internal class TitleElement : IElement, ITextElement
	{
		Size MySize;
		Size TextSize;
		string MyText = null;
		AlignTypes MyAlign = AlignTypes.Center;
		Brush MyTextBrush = Style.TitleTextBrush;
		FontSizes MyFontSize = FontSizes.Default;

		public TitleElement( PageViewer NewPage, string NewText )
		{
			MyText = NewText;
		}

		public TitleElement( PageViewer NewPage, XmlNode NewNode )
		{
			MyText = NewNode.InnerText.Trim();

			if ( NewNode.Attributes["align"] != null )
			{
				try
				{
					// Matched without regard to case; a value that names no AlignTypes member
					// throws, and the empty catch keeps the centre default.
					MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch
				{
				}
			}

			if ( NewNode.Attributes["fontsize"] != null )
			{
				try
				{
					MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch
				{
				}
			}
		}

		public FontSizes FontSize
		{
			get { return MyFontSize; }
			set { MyFontSize = value; }
		}

		public Brush TextBrush
		{
			get { return MyTextBrush; }
			set { MyTextBrush = value; }
		}

		public AlignTypes Align
		{
			get { return MyAlign; }
		}

		public Size Size
		{
			get { return MySize; }
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// The bar is the text plus a margin round it, and half a margin is left below the bar.
		/// </summary>
		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			TextSize = TextArt.Measure( MyText, TextArt.GetFont(MyFontSize), Canvas, Wide - Style.DefaultMargin * 2 );
			// For a margin of 10 and text 200 by 30 the size is 220 by 45: a margin on each side
			// across, and a margin plus half a margin down.
			MySize = new Size( TextSize.Width + Style.DefaultMargin * 2, TextSize.Height + Style.DefaultMargin + Style.DefaultMargin / 2 );
			return MySize;
		}

		public void Render( Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter )
		{
			Brush TheText = Brushes.Black;
			int Inner = FinalWide - Style.DefaultMargin * 2;
			// Left starts at the inner edge. With FinalWide 300 and a margin of 10, Inner is 280
			// and Left is Center - 140; centred text 200 wide then moves it on by 40.
			int Left = Center - Inner / 2;

			if ( !IsPrinter )
			{
				Art.FillRoundRectangle( Canvas, Style.TitleBrush, new Rectangle( Center - FinalWide / 2, PosY, FinalWide, MySize.Height - Style.DefaultMargin / 2 ), Style.DefaultRoundingAmount );
				TheText = MyTextBrush;
			}

			if ( MyAlign == AlignTypes.Center )
			{
				Left += ( Inner - TextSize.Width ) / 2;
			}
			else if ( MyAlign == AlignTypes.Right )
			{
				Left += Inner - TextSize.Width;
			}

			TextArt.Draw( MyText, TextArt.GetFont(MyFontSize), TheText, Canvas, new Point( Left, PosY + Style.DefaultMargin / 2 ), TextSize.Width, false );
		}
	}
}
