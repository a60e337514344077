using System.Xml;
using System.Drawing;
using System.Collections;
using Teltevex.Client;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// The header row of the table that follows: a one-row table whose cells are drawn dark. Its
	/// columns and padding default as a table's do, so it lines up with the table below it.
	/// </summary>
	internal class TableHeaderElement : IElement
	{
		TableElement MyTable;

		public TableHeaderElement( PageViewer NewPage, XmlNode NewNode, bool IsPrint )
		{
			ArrayList Cells = new ArrayList();

			if ( IsPrint )
			{
				PageViewer.LoadPrintElements( NewNode, Cells, NewPage, false );
			}
			else
			{
				PageViewer.LoadElements( NewNode, Cells, NewPage, false );
			}

			MyTable = new TableElement( NewPage );
			MyTable.Columns = Cells.Count;

			if ( NewNode.Attributes["columns"] != null )
			{
				MyTable.Columns = Tools.ToInt( NewNode.Attributes["columns"].Value );
			}

			// Padding is in tenths of a margin, five by default, as in TableElement.
			int Padding = 5;
			if ( NewNode.Attributes["padding"] != null )
			{
				Padding = Tools.ToInt( NewNode.Attributes["padding"].Value );
			}
			MyTable.Padding = (int)( Padding * Style.DefaultMargin * 0.1 );

			if ( NewNode.Attributes["border"] != null )
			{
				try
				{
					MyTable.Border = (Borders)System.Enum.Parse(typeof(Borders), NewNode.Attributes["border"].Value, true);
				}
				catch
				{
				}
			}

			if ( NewNode.Attributes["fontsize"] != null )
			{
				try
				{
					MyTable.FontSize = (FontSizes)System.Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch
				{
				}
			}

			foreach ( IElement Cell in Cells )
			{
				if ( Cell is ICellElement )
				{
					( (ICellElement)Cell ).DarkCell = true;
				}
				MyTable.AddElement( Cell );
			}
		}

		public AlignTypes Align
		{
			get { return MyTable.Align; }
		}

		public Size Size
		{
			get { return MyTable.Size; }
		}

		public void Dispose()
		{
			MyTable.Dispose();
		}

		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			return MyTable.Measure( Canvas, Wide, High, IsPrinter );
		}

		public void Render( Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter )
		{
			MyTable.Render( Canvas, ClipRectangle, Center, PosY, FinalWide, IsPrinter );
		}
	}
}
