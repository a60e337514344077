/*
 * Reserves a blank square, Style.DefaultMargin on each side, in a page's layout and draws nothing.
 * It can sit in a table cell: the "cellwidth" attribute, or the CellWidth setter, supplies a
 * width, and DarkCell carries a flag for the cell.
 */
using Teltevex.Client.TouchGUI;
using System.Xml;
using System.Drawing;


namespace Teltevex.KioskLibrary.TouchControls
{
	internal class BreakElement : IElement, ICellElement
	{
		Size MySize;
		AlignTypes MyAlign = AlignTypes.Center;
		
		string MyCellWidth = null;
		bool MyDarkCell = false;


		public BreakElement( PageViewer NewPage )
		{
		}

		public BreakElement( PageViewer NewPage, XmlNode NewNode )
		{
			if ( NewNode.Attributes["cellwidth"] != null )
			{
				MyCellWidth = NewNode.Attributes["cellwidth"].Value;
			}
		}

		public bool DarkCell
		{
			get{ return MyDarkCell; }
			set{ MyDarkCell = value; }
		}

		public string CellWidth
		{
			get{ return MyCellWidth; }
			set{ MyCellWidth = value; }
		}

		public AlignTypes Align
		{
			get { return MyAlign; }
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
		}

		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			// The available width and height are ignored. Size stays empty until the first call
			// here.
			MySize = new Size( Style.DefaultMargin, Style.DefaultMargin );

			return MySize;
		}
	}
}
