/*
 * Lays child elements out in a grid with a fixed number of columns, filling each row left to right
 * before starting the next. The constructor reads the column count, alignment, font size and
 * children from an XML node. Measure must run before Render: it fixes the column widths from the
 * first row's cells, measures every child against its column width and records each row's width in
 * Rows. Render reads all of these. A press is passed to the child under the pointer, and the child
 * that accepts it also gets the release.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml;
using Teltevex.Client;

namespace Teltevex.KioskLibrary.TouchControls
{
	internal class GridElement : IElement, IMouseElement
	{
		private Size MySize;
		private PageViewer OwnerPage;
		private Rectangle MyBounds;
		private int[] ColWidths;
		private ArrayList Elements = new ArrayList();
		private int Columns = 4;
		private int MyWide = 0;
		/// <summary>
		/// Holds the width of each laid-out row as a boxed int. Measure refills it and Render reads
		/// it to center each row.
		/// </summary>
		private ArrayList Rows = new ArrayList();
		private AlignTypes MyAlign = AlignTypes.Center;
		private FontSizes MyFontSize = FontSizes.Default;

		/// <summary>
		/// Holds the child that accepted the last press, so OnMouseUp reaches it. It is null when
		/// no press is in progress.
		/// </summary>
		private IMouseElement CurrentMouseElement = null;
		
		
		public GridElement(PageViewer NewPage, XmlNode NewNode, bool IsPrint)
		{
			this.OwnerPage = NewPage;

			if(NewNode.Attributes["columns"] != null)
			{
				Columns = Tools.ToInt(NewNode.Attributes["columns"].Value);
			}
			
			if(IsPrint)
			{
				PageViewer.LoadPrintElements(NewNode, Elements, NewPage, false);
			}
			else
			{
				PageViewer.LoadElements(NewNode, Elements, NewPage, false);
			}

			// The value is parsed case-insensitively. A value that names no enum member is ignored
			// and the default stays.
			if(NewNode.Attributes["align"] != null)
			{
				try
				{
					this.MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch
				{
				}
			}

			if(NewNode.Attributes["fontsize"] != null)
			{
				try
				{
					this.MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch
				{
				}
			}
		}

		public FontSizes FontSize
		{
			get
			{
				return MyFontSize;
			}
			set
			{
				this.MyFontSize = value;
			}
		}

		public AlignTypes Align
		{
			get
			{
				return MyAlign;
			}
		}

		private int Offset(int FinalWide)
		{
			switch(MyAlign)
			{
				case AlignTypes.Center:
				{
					return (FinalWide - MySize.Width) / 2;
				}
				case AlignTypes.Right:
				{
					return FinalWide - MySize.Width;
				}
				default:
				{
					return 0;
				}
			}
		}

		public Size Size
		{
			get
			{
				return MySize;
			}
		}

		public void Render(System.Drawing.Graphics Canvas, System.Drawing.Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
		{
			MyBounds = new Rectangle(Center - (MySize.Width / 2), PosY, MySize.Width, MySize.Height);

			IElement E = null;
			int Col = 0;
			int Row = 0;
			int OffsetX = 0;
			int MaxHeight = 0;
			int RowLeft = 0;
			
			for(int i = 0 ; i < Elements.Count ; i++)
			{
				// Each row is centered on its own: RowLeft is Center minus half that row's width,
				// so a short last row sits in the middle.
				RowLeft = Center - ((int)Rows[Row] / 2);

				E = (IElement)Elements[i];

				// Only children whose vertical span meets the clip rectangle are drawn. Skipped
				// children still advance the position, so later cells land where Measure placed
				// them.
				if(PosY < ClipRectangle.Bottom && PosY + E.Size.Height > ClipRectangle.Top)
				{
					// The child is centered in its column cell and gets the column width as its
					// FinalWide.
					E.Render(Canvas, ClipRectangle, RowLeft + OffsetX + (ColWidths[Col] / 2), PosY, ColWidths[Col], IsPrinter);
				}

				OffsetX += ColWidths[Col];
				
				if(E.Size.Height  > MaxHeight)
				{
					MaxHeight = E.Size.Height;
				}

				Col++;

				if(Col >= Columns)
				{
					Col = 0;
					Row++;
					PosY += MaxHeight;
					OffsetX = 0;
					MaxHeight = 0;
				}
			}
		}

		public void Dispose()
		{
			for(int i = 0 ; i < Elements.Count ; i++)
			{
				((IElement)Elements[i]).Dispose();
			}

			Elements.Clear();
		}

		public Size Measure(System.Drawing.Graphics Canvas, int Wide, int High, bool IsPrinter)
		{
			MyWide = Wide;

			IElement E = null;
			ICellElement C = null;
			int j = 0;

			this.ColWidths = new int[Columns];
			bool[] HasWidths = new bool[Columns];

			// Column widths come only from the first row's cells. A width ending in % is a share
			// of Wide; one ending in px, or with no unit, is pixels. Negative widths count as 0.
			for(int i = 0 ; i < Elements.Count && i < Columns; i++)
			{
				E = (IElement)Elements[i];

				if(E is ICellElement)
				{
					C = (ICellElement)E;

					HasWidths[i] = false;
					if (!string.IsNullOrEmpty(C.CellWidth)) 
					{
						if(C.CellWidth.EndsWith("%"))
						{
							j = Tools.ToInt(C.CellWidth.Substring(0, C.CellWidth.Length - 1));
							if(j < 0)
							{
								j = 0;
							}

							ColWidths[i] = (int)Math.Round(Wide * j / 100.0f);
							HasWidths[i] = true;
						}
						else if(C.CellWidth.EndsWith("px"))
						{
							j = Tools.ToInt(C.CellWidth.Substring(0, C.CellWidth.Length - 2));
							if(j < 0)
							{
								j = 0;
							}

							ColWidths[i] = j;
							HasWidths[i] = true;
						}
						else
						{
							j = Tools.ToInt(C.CellWidth);
							if(j < 0)
							{
								j = 0;
							}

							ColWidths[i] = j;
							HasWidths[i] = true;
						}
					}
				}
				else
				{
					HasWidths[i] = false;
				}
			}

			int Accum = 0;
			int Givens = 0;

			// add up all the given pixel widths
			for(int i = 0 ; i < HasWidths.Length ; i++)
			{
				if(HasWidths[i])
				{
					Accum += ColWidths[i];
					Givens++;
				}
			}

			// if the given pixel widths are bigger than allowable
			if(Accum > Wide)
			{
				// Example: given widths of 300 and 200 in a Wide of 400 give a scale of 0.8, so
				// 240 and 160.
				float scale = (float)Wide / Accum;

				for(int i = 0 ; i < HasWidths.Length ; i++)
				{
					if(HasWidths[i])
					{
						ColWidths[i] = (int)Math.Round(ColWidths[i] * scale);
					}
				}
			}
			
			Accum = 0;

			// recalculate the given pixel widths now that we might have manipulated them
			for(int i = 0 ; i < HasWidths.Length ; i++)
			{
				if(HasWidths[i])
				{
					Accum += ColWidths[i];
				}
			}

			// Columns with no given width share the remainder evenly. For Wide 400, four columns
			// and given widths 50% and 100px, the other two get round(100 / 2) = 50 each.
			int ExtraColWidth = 0;
			// if there are still unfilled cols
			if(Givens < Columns)
			{
				// figure out the left over width in px / # of columns
				ExtraColWidth = (int)Math.Round((float)(Wide - Accum) / (Columns - Givens));

				// fill the left over columns with this
				for(int i = 0 ; i < HasWidths.Length ; i++)
				{
					if(!HasWidths[i])
					{
						ColWidths[i] = ExtraColWidth;
						HasWidths[i] = true;
					}
				}
			}

			// Pass 2 after we have figured out the cell widths
			Rows.Clear();

			Size eSize;
			int QueuedCol = 0;
			int QueuedRow = 0;
			int QueuedWide = 0;
			int MaxHeight = 0;
			int MaxWide = 0;
			int MaxHigh = 0;

			for(int i = 0 ; i < Elements.Count ; i++)
			{
				E = (IElement)Elements[i];
				if(E is ITextElement)
				{
					// A text child left at the default font size takes the grid's font size before
					// it is measured.
					if(((ITextElement)E).FontSize == FontSizes.Default)
					{
						((ITextElement)E).FontSize = FontSize;
					}
				}

				eSize = E.Measure(Canvas, ColWidths[QueuedCol], High, IsPrinter);
				
				QueuedWide += ColWidths[QueuedCol];
				if(eSize.Height > MaxHeight)
				{
					MaxHeight = eSize.Height;
				}

				QueuedCol++;

				if(QueuedCol >= Columns)
				{
					QueuedCol = 0;
					QueuedRow++;

					if(QueuedWide > MaxWide)
					{
						MaxWide = QueuedWide;
					}

					Rows.Add(QueuedWide);

					MaxHigh += MaxHeight;
					QueuedWide = 0;
					MaxHeight = 0;
				}
			}

			// A partly filled last row still counts in Rows and in the total height.
			if(QueuedCol > 0)
			{
				if(QueuedWide > MaxWide)
				{
					MaxWide = QueuedWide;
				}

				Rows.Add(QueuedWide);

				MaxHigh += MaxHeight;
			}


			// The grid is as wide as its widest row and as tall as all row heights added together.
			MySize = new Size(MaxWide, MaxHigh);
			return MySize;
		}

		public Rectangle Bounds
		{
			get
			{
				return MyBounds;
			}
		}

		public IMouseElement OnMouseDown(int X, int Y)
		{
			CurrentMouseElement = null;
			
			for(int i = 0 ; i < Elements.Count ; i++)
			{
				if(Elements[i] is IMouseElement)
				{
					IMouseElement E = (IMouseElement)Elements[i];

					// A child's Bounds come from its last Render, so hit tests only work after a
					// render. The first containing child that accepts the press wins, and that
					// child, not the grid, is returned.
					if(E.Bounds.Contains(X, Y))
					{
						CurrentMouseElement = E.OnMouseDown(X, Y);
						if(CurrentMouseElement != null)
						{
							return CurrentMouseElement;
						}
					}
				}
			}

			return null;
		}

		public void OnMouseUp(int X, int Y)
		{
			if(CurrentMouseElement != null)
			{
				CurrentMouseElement.OnMouseUp(X, Y);
				CurrentMouseElement = null;
			}
		}
	}
}
