using System.Xml;
using System.Drawing;
using System.Collections;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// The header row of the table that follows: a table whose cells are drawn dark. Its attributes
	/// are read as a table's, so it lines up with the table below it.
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

			// The table reads its attributes from a copy of the node without the cells.
			MyTable = new TableElement( NewPage, NewNode.CloneNode(false), IsPrint );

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
