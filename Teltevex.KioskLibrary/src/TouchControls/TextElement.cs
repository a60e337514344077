/*
 * Draws a block of text aligned left, centre or right inside the width it is finally given. It is
 * built either from code or from an XML node whose trimmed inner text and optional "align",
 * "fontsize", "cellwidth" and "nowrap" attributes it reads. Measure must run before Render: Render
 * positions and bounds the text by the measured Size and, when wrapping is off, draws with the
 * font Measure obtained from TextArt.MeasureNW.
 */
using Teltevex.Client;
using Teltevex.Client.TouchGUI;
using System.Xml;
using System.Drawing;


namespace Teltevex.KioskLibrary.TouchControls
{
	internal class TextElement : IElement, ITextElement, ICellElement
	{
		Size MySize;
		string MyText = null;
		AlignTypes MyAlign = AlignTypes.Center;
		Brush MyTextBrush = Style.TextBrush;
		FontSizes MyFontSize = FontSizes.Default;

		string MyCellWidth = null;
		bool MyNoWrap = false;
		bool MyDarkCell = false;

		Font NWFont = null;


		public TextElement( PageViewer NewPage, string NewText, AlignTypes NewAlign )
		{
			MyText = NewText;
			MyAlign = NewAlign;
		}

		public TextElement( PageViewer NewPage, XmlNode NewNode )
		{
			MyText = NewNode.InnerText;

			if ( MyText != null )
			{
				MyText = MyText.Trim();
			}

			if ( NewNode.Attributes["align"] != null )
			{
				try
				{
					// Align and font-size names that match no enum member, in any letter case, are
					// ignored and the defaults stay.
					MyAlign = (AlignTypes)System.Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch
				{
				}
			}

			if ( NewNode.Attributes["fontsize"] != null )
			{
				try
				{
					MyFontSize = (FontSizes)System.Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch
				{
				}
			}

			if ( NewNode.Attributes["cellwidth"] != null )
			{
				MyCellWidth = NewNode.Attributes["cellwidth"].Value;
			}

			if ( NewNode.Attributes["nowrap"] != null )
			{
				// Only "yes", "true" or "1", in any case, turn wrapping off.
				string x = NewNode.Attributes["nowrap"].Value.ToLower();
				MyNoWrap = x == "yes" || x == "true" || x == "1";
			}
		}

		public bool DarkCell
		{
			get{ return MyDarkCell; }
			set{ MyDarkCell = value; }
		}

		public bool NoWrap
		{
			get{ return MyNoWrap; }
			set{ MyNoWrap = value; }
		}

		public string CellWidth
		{
			get{ return MyCellWidth; }
			set{ MyCellWidth = value; }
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
			set { MyAlign = value; }
		}
		
		int Offset( int FinalWide )
		{
			switch( MyAlign )
			{
				case AlignTypes.Center:
					return ( FinalWide - MySize.Width ) / 2;

				case AlignTypes.Right:
					return FinalWide - MySize.Width;
			}

			return 0;
		}


		public Size Size
		{	
			get { return MySize; }
		}

		public void Dispose()
		{		
		}

		public void Render( Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter )
		{	
			// Center 500, FinalWide 400 and measured width 100 give Left 300 plus the alignment
			// offset: 0 for left, 150 for centre, 300 for right.
			int Left = Center - FinalWide / 2 + Offset(FinalWide);

			if ( NoWrap )
			{
                // NWFont is null until Measure has run with NoWrap set.
                TextArt.DrawNW(MyText, NWFont, TextBrush, Canvas, new Point(Left, PosY), Size.Width);
			}
			else
			{
                TextArt.Draw( MyText, TextArt.GetFont( FontSize ), TextBrush, Canvas, new Point( Left, PosY ), Size.Width, false );
			}
		}

		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			Font F = TextArt.GetFont( FontSize );
			Size S;

			if ( NoWrap )
			{
				// MeasureNW may hand back a different font through ref F. Keeping it in NWFont
				// lets Render draw at the size that was measured.
				S = TextArt.MeasureNW( MyText, ref F, Canvas, Wide );
				NWFont = F;
			}
			else 
			{
				S = TextArt.Measure( MyText, F, Canvas, Wide );
			}
			
			MySize = new Size( S.Width, S.Height );

			return MySize;
		}
	}
}
