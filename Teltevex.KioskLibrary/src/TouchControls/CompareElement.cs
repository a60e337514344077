/*
 * Shows up to four products side by side, taken from the Compare list of a product database
 * fetched by the page url and the "src" and "type" attributes. The constructor moves this page's
 * product to the front of that list and builds, for each of four columns, a Clear button, a View
 * button and a help icon, plus a two-column spec table for each listed product. Measure sizes the
 * columns. Render draws each filled column, then the first empty slot with help text and a Menu
 * button. The Clear handlers remove a product and shift MyTables so that MyTables[i] always
 * belongs to Compare[i]. The View handlers navigate to a product or to the menu.
 */
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.KioskLibrary.Data;
using System.Xml;
using System.Drawing;
using System.IO;


namespace Teltevex.KioskLibrary.TouchControls
{
	internal class CompareElement : IElement, IMouseElement
	{
		/// <summary>
		/// Set by Measure; Render uses its height for every column, so Measure must run first.
		/// </summary>
		Size MySize;
		/// <summary>
		/// Recomputed on every Render and returned by Bounds.
		/// </summary>
		Rectangle MyBounds;
		AlignTypes MyAlign = AlignTypes.Left;

		string MySrc = null;
		string MyType = "xml";

		ProductDatabase MyProducts = null;

		IconElement Error = null;

		string MyText = null;

		string MyMenuUrl = null;
		string MyProductUrl = null;

		long MyId = 0;
		/// <summary>
		/// A column whose index equals this value is filled with the fore brush instead of the menu
		/// brush.
		/// </summary>
		int MySelected = -1;

		PageViewer OwnerPage = null;
			
		/// <summary>
		/// Index i of each of these four arrays is column i; MyTables[i] describes Compare[i].
		/// </summary>
		ButtonElement[] MyButtons = new ButtonElement[4];
		ButtonElement[] MyView = new ButtonElement[4];

		IconElement[] MyHelp = new IconElement[4];

		TableElement[] MyTables = new TableElement[4];


		public CompareElement( PageViewer NewPage, XmlNode NewNode )
		{
			// Lets the window process pending messages before the database lookup below.
			System.Windows.Forms.Application.DoEvents();
			OwnerPage = NewPage;

			if ( NewNode.Attributes["align"] != null )
			{
				try
				{
					// A value that names no AlignTypes member, in any letter case, is ignored and
					// Left stays.
					MyAlign = (AlignTypes)System.Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch
				{
				}
			}

			if ( NewNode.Attributes["type"] != null )
			{
				MyType = NewNode.Attributes["type"].Value;
			}

			if ( NewNode.Attributes["menuurl"] != null )
			{
				MyMenuUrl = NewNode.Attributes["menuurl"].Value;
			}

			if ( NewNode.Attributes["producturl"] != null )
			{
				MyProductUrl = NewNode.Attributes["producturl"].Value;
			}

			if ( NewNode.Attributes["src"] != null )
			{
				MySrc = NewNode.Attributes["src"].Value;

				MyProducts = ProductDatabases.Get( NewPage.Url, MySrc, MyType );

				MyProducts.AddSearch( null ); 
			}

			if ( NewNode.Attributes["id"] != null )
			{
				// A non-numeric id makes Convert.ToInt64 throw here, so construction fails.
				MyId = System.Convert.ToInt64( NewNode.Attributes["id"].Value );

				if ( MyProducts != null )
				{
					// Removes every existing copy of this id. Walking backwards keeps RemoveAt
					// from skipping the entry that slides into the freed index.
					for ( int i = MyProducts.Compare.Count-1; i >= 0; i-- )
					{
						if ( MyProducts.Compare[i].Id == MyId )
						{
							MyProducts.Compare.RemoveAt(i);
						}
					}

					// The product for this page always takes slot 0, pushing earlier compared
					// products one place to the right; an id the catalogue lacks adds nothing.
					Product Found = MyProducts.GetProduct( MyId );
					if ( Found != null )
					{
						MyProducts.Compare.Insert(0, Found );
					}

					// All four columns get buttons and help whatever the list length, because
					// Measure, Arrange and OnMouseDown touch every index.
					for ( int i = 0; i < 4; i++ )
					{
						MyButtons[i] = new ButtonElement( NewPage );
						MyButtons[i].Symbol = Symbols.Trash;
						MyButtons[i].Text = Language.Get("Clear");
						MyButtons[i].ButtonSize = ButtonSizes.XSmall;
						MyButtons[i].FontSize = FontSizes.XSmall;

						MyView[i] = new ButtonElement( NewPage );
						MyView[i].Symbol = Symbols.View;
						MyView[i].Text = Language.Get("View");
						MyView[i].ButtonSize = ButtonSizes.XSmall;
						MyView[i].FontSize = FontSizes.XSmall;

						MyHelp[i] = new IconElement( NewPage, Language.Get("CompareHelp"), "Help" );
						MyHelp[i].FontSize = FontSizes.Small;
					}

					// Each button is bound to a handler fixed to its column index.
					MyButtons[0].OnClick += new VEmpty(Clear1);
					MyButtons[1].OnClick += new VEmpty(Clear2);
					MyButtons[2].OnClick += new VEmpty(Clear3);
					MyButtons[3].OnClick += new VEmpty(Clear4);

					MyView[0].OnClick += new VEmpty(View1);
					MyView[1].OnClick += new VEmpty(View2);
					MyView[2].OnClick += new VEmpty(View3);
					MyView[3].OnClick += new VEmpty(View4);

					Product Pro = null;
					TextElement Title = null;
					TableElement Table = null;

					// The first empty column's View button becomes a Menu button; with two
					// products that is MyView[2]. With four or more products no column changes.
					if ( MyProducts.Compare.Count < 4 )
					{
						MyView[ MyProducts.Compare.Count ].Text = Language.Get("Menu");
						MyView[ MyProducts.Compare.Count ].Symbol = Symbols.Menu;
					}

					// Only the first four products get tables; any further ones are never shown.
					for ( int i = 0; i < MyProducts.Compare.Count && i < 4; i++ )
					{
						MyTables[i] = new TableElement( NewPage );
						
						Pro = MyProducts.Compare[i];
						Table = MyTables[i];

						Table.FontSize = FontSizes.XSmall;
						Table.Border = Borders.Light;
						Table.Columns = 2;
						Table.RoundBottomLeft = true;
						Table.RoundBottomRight = true;
						Table.RoundTopLeft = true;
						Table.RoundTopRight = true;
						Table.Padding = 1;

						// Each row is a dark label cell, 58% wide, followed by its value. Brand
						// and Model rows appear only when those fields are non-empty.
						if ( Pro.Brand != null && Pro.Brand != string.Empty )
						{
							Title = new TextElement( NewPage, "Brand", AlignTypes.Left );
							Title.DarkCell = true;
							Title.CellWidth = "58%";
							Title.Align = AlignTypes.Left;
							Table.AddElement( Title );

							Table.AddElement( new TextElement( NewPage, Pro.Brand, AlignTypes.Left ) );
						}

						if ( Pro.Model != null && Pro.Model != string.Empty )
						{
							Title = new TextElement( NewPage, "Model", AlignTypes.Left );
							Title.DarkCell = true;
							Title.CellWidth = "58%";
							Table.AddElement( Title );

							Table.AddElement( new TextElement( NewPage, Pro.Model.Replace('_', ' '), AlignTypes.Left ) );
						}

						// One row per entry of Pro.Values, in the order the collection yields
						// them.
						foreach( System.Collections.Generic.KeyValuePair<string, string> Pair in Pro.Values )
						{
							Title = new TextElement( NewPage, Pair.Key, AlignTypes.Left );
							Title.DarkCell = true;
							Title.CellWidth = "58%";
							Table.AddElement( Title );

							Table.AddElement( new TextElement( NewPage, Pair.Value, AlignTypes.Left ) );
						}
					}
				}
			}

			// Without a src or an id attribute there are no columns; the element then only measures
			// and draws this warning.
			if ( MyProducts == null || MyButtons[0] == null )
			{
				Error = new IconElement( NewPage, Language.Get("ProductsInvalid"), "Warning" );
			}
		}

		/// <summary>
		/// With fewer than one product this column acts as Menu and goes to MenuUrl. Otherwise it
		/// opens ProductUrl plus "?Id=" and the product id; url "p.xml" and id 42 give
		/// "p.xml?Id=42". An empty url does nothing.
		/// </summary>
		void View1()
		{
			if ( MyProducts.Compare.Count < 1 )
			{
				if ( MenuUrl != null && MenuUrl != string.Empty )
				{
					OwnerPage.Navigate( MenuUrl );	
				}
			
				return;
			}	
			
			if ( ProductUrl != null && ProductUrl != string.Empty )
			{
				OwnerPage.Navigate( ProductUrl + "?Id=" + MyProducts.Compare[0].Id.ToString() );
			}
		}

		/// <summary>
		/// Same as View1 for column 1: Menu below two products, otherwise product Compare[1].
		/// </summary>
		void View2()
		{
			if ( MyProducts.Compare.Count < 2 )
			{
				if ( MenuUrl != null && MenuUrl != string.Empty )
				{
					OwnerPage.Navigate( MenuUrl );	
				}
			
				return;
			}	
			
			if ( ProductUrl != null && ProductUrl != string.Empty )
			{
				OwnerPage.Navigate( ProductUrl + "?Id=" + MyProducts.Compare[1].Id.ToString() );
			}
		}

		void View3()
		{	
			if ( MyProducts.Compare.Count < 3 )
			{
				if ( MenuUrl != null && MenuUrl != string.Empty )
				{
					OwnerPage.Navigate( MenuUrl );	
				}
			
				return;
			}	
			
			if ( ProductUrl != null && ProductUrl != string.Empty )
			{
				OwnerPage.Navigate( ProductUrl + "?Id=" + MyProducts.Compare[2].Id.ToString() );
			}
		}

		void View4()
		{
			if ( MyProducts.Compare.Count < 4 )
			{
				if ( MenuUrl != null && MenuUrl != string.Empty )
				{
					OwnerPage.Navigate( MenuUrl );	
				}
			
				return;
			}	
			
			if ( ProductUrl != null && ProductUrl != string.Empty )
			{
				OwnerPage.Navigate( ProductUrl + "?Id=" + MyProducts.Compare[3].Id.ToString() );
			}
		}

		/// <summary>
		/// Removing a product shifts later products left, each with its table; Arrange then moves the
		/// Menu label to the new first empty slot.
		/// </summary>
		void Clear1()
		{
			if ( MyProducts.Compare.Count > 0 )
			{
				MyProducts.Compare.RemoveAt(0);
				System.Array.Copy( MyTables, 1, MyTables, 0, 3 );
				MyTables[3] = null;
				Arrange();
				OwnerPage.Invalidate();
			}
		}

		/// <summary>
		/// Tables 2 and 3 move down to 1 and 2, matching RemoveAt(1). The Count check makes a click
		/// on an empty column do nothing.
		/// </summary>
		void Clear2()
		{
			if ( MyProducts.Compare.Count > 1 )
			{
				MyProducts.Compare.RemoveAt(1);
				System.Array.Copy( MyTables, 2, MyTables, 1, 2 );
				MyTables[3] = null;
				Arrange();
				OwnerPage.Invalidate();
			}
		}

		void Clear3()
		{
			if ( MyProducts.Compare.Count > 2 )
			{
				MyProducts.Compare.RemoveAt(2);
				System.Array.Copy( MyTables, 3, MyTables, 2, 1 );
				MyTables[3] = null;
				Arrange();
				OwnerPage.Invalidate();
			}
		}

		void Clear4()
		{
			if ( MyProducts.Compare.Count > 3 )
			{
				MyProducts.Compare.RemoveAt(3);
				// The last column has nothing after it to shift.
				MyTables[3] = null;
				Arrange();
				OwnerPage.Invalidate();
			}
		}


		public string ProductUrl
		{
			get{ return MyProductUrl; }
			set{ MyProductUrl = value; }
		}

		public AlignTypes Align
		{
			get { return MyAlign; }
		}

		
		/// <summary>
		/// Center alignment with a final width of 500 and a measured width of 100 gives (500-100)/2
		/// = 200.
		/// </summary>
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


		public long Id
		{
			get{ return MyId; }
			set{ MyId = value; }
		}

		public string MenuUrl
		{
			get{ return MyMenuUrl; }
			set{ MyMenuUrl = value; }
		}

		public Size Size
		{	
			get { return MySize; }
		}

		public void Dispose()
		{		
		}


		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			// The warning's own size plus one margin above and below; Render draws it one margin
			// down.
			if ( Error != null )
			{
				MySize = Error.Measure( Canvas, Wide, High, IsPrinter );
				MySize.Height += Teltevex.Client.TouchGUI.Style.DefaultMargin * 2;
			}
			else
			{
				// Starts at the full offered area; the height only grows below.
				MySize = new Size( Wide, High );		
				
				// Four columns with three margin gaps: Wide 1000 and margin 10 give (1000-30)/4 =
				// 242.
				int LittleWide = ( Wide - Teltevex.Client.TouchGUI.Style.DefaultMargin * 3 ) / 4;

				for ( int i = 0; i < 4; i++ )
				{
					// Half a column each, so Clear and View fit side by side.
					MyButtons[i].Measure( Canvas, LittleWide / 2, High, IsPrinter );
					MyView[i].Measure( Canvas, LittleWide / 2, High, IsPrinter );
				}

				Size TableSize = new Size();

				double ColumnHigh = 0;

				for ( int i = 0; i < 4; i++ )
				{
					if ( MyTables[i] != null )
					{
						// The tallest table, measured one margin narrower than a column, sets the
						// column height.
						TableSize = MyTables[i].Measure( Canvas, LittleWide - Teltevex.Client.TouchGUI.Style.DefaultMargin, High, IsPrinter );

						if ( TableSize.Height > ColumnHigh )
						{
							ColumnHigh = TableSize.Height;
						}
					}
				}

				if ( ColumnHigh > 0 )
				{
					// Adds the square image (LittleWide tall), the button row and 3.5 margins;
					// table 300, LittleWide 242, buttons 40, margin 10 give 617.
					ColumnHigh += ( LittleWide + MyButtons[0].Size.Height + Teltevex.Client.TouchGUI.Style.DefaultMargin * 3.5 );

					if ( ColumnHigh > MySize.Height )
					{
						MySize.Height = (int)ColumnHigh;
					}
				}

				for ( int i = 0; i < 4; i++ )
				{
					// Help icons are measured even when no column is empty, so Render can use
					// their height at once.
					MyHelp[i].Measure( Canvas, LittleWide - Teltevex.Client.TouchGUI.Style.DefaultMargin, High, IsPrinter );
				}
			}

			return MySize;
		}

		/// <summary>
		/// Only the column at index Count shows Menu; every other column shows View. With four
		/// products no column shows Menu.
		/// </summary>
		void Arrange()
		{
			for ( int i = 0; i < 4; i++ )
			{
				if ( MyProducts.Compare.Count == i )
				{
					MyView[i].Text = Language.Get("Menu");
					MyView[i].Symbol = Symbols.Menu;
				}
				else
				{
					MyView[i].Text = Language.Get("View");
					MyView[i].Symbol = Symbols.View;
				}
			}
		}

		public string Text
		{
			get{ return MyText; }
			set{ MyText = value; }
		}

		public void Render( Graphics Canvas, Rectangle ClipRectangle,  int Center, int TopPosY, int FinalWide, bool IsPrinter )
		{
			MyBounds = new Rectangle( Center - FinalWide / 2, TopPosY, FinalWide, MySize.Height );

			if ( Error == null )
			{
				Arrange();

				Bitmap Img;

				int Left = Center - FinalWide / 2;

				Rectangle Border, Top, Image, Bottom;

				// Width plus one margin, split four ways, then one margin taken off each border:
				// FinalWide 1000 and margin 10 give 252 and borders 242 wide, matching Measure.
				int LittleWide = ( FinalWide + Teltevex.Client.TouchGUI.Style.DefaultMargin ) / 4;

				Product Pro;

				for ( int i = 0; i < 4; i++ )
				{
					Border = new Rectangle( Left + LittleWide * i, TopPosY, LittleWide - Teltevex.Client.TouchGUI.Style.DefaultMargin, MySize.Height );

					// A column 100 pixels or less in either direction is skipped entirely.
					if ( Border.Width > 100 && Border.Height > 100 )
					{
						if ( i < MyProducts.Compare.Count )
						{
							Pro = MyProducts.Compare[i];

							if ( MySelected == i )
							{
								Art.FillRoundRectangle( Canvas, Teltevex.Client.TouchGUI.Style.GetForeBrush( Border ), Border, Teltevex.Client.TouchGUI.Style.DefaultRoundingAmount );
							}
							else
							{
								Art.FillRoundRectangle( Canvas, Teltevex.Client.TouchGUI.Style.MenuBrush, Border, Teltevex.Client.TouchGUI.Style.DefaultRoundingAmount );
							}

							Top = new Rectangle( Border.Left + Teltevex.Client.TouchGUI.Style.DefaultMargin/2, Border.Top + Teltevex.Client.TouchGUI.Style.DefaultMargin/2, Border.Width - Teltevex.Client.TouchGUI.Style.DefaultMargin, Teltevex.Client.TouchGUI.Style.DefaultMargin * 2 );
							Art.FillRoundRectangle( Canvas, Teltevex.Client.TouchGUI.Style.GetLabelBrush( Top ), Top, Teltevex.Client.TouchGUI.Style.DefaultRoundingAmount );
							// A set Text replaces the brand and model heading in every column.
							if ( string.IsNullOrEmpty( Text ) && Pro != null )
							{
								Art.DrawTextInMiddle( Canvas, Pro.Brand + " " + Pro.Model.Replace( '_', ' '), Top.Height * 0.65f, Teltevex.Client.TouchGUI.Style.SymbolBrush, Top );
							}
							else
							{
								Art.DrawTextInMiddle( Canvas, Text, Top.Height * 0.65f, Teltevex.Client.TouchGUI.Style.SymbolBrush, Top );
							}

							// Square image area, as wide as the header strip.
							Image = new Rectangle( Top.Left, Top.Bottom + Teltevex.Client.TouchGUI.Style.DefaultMargin/2, Top.Width, Top.Width );

							// The image is found by file name under the database's ImageDir and
							// requested 20 pixels smaller than the square. Without an image, the
							// square is filled plain.
							Img = ImageCache.GetImage( MyProducts.ImageDir + Path.GetFileName( Pro.ImageName ), System.Math.Min( Image.Width, Image.Height ) - 20 );

							if ( Img != null )
							{
								Art.FillRoundRectangle( Canvas, Brushes.White, Image, Teltevex.Client.TouchGUI.Style.DefaultRoundingAmount );
								Art.DrawImageInMiddleMax( Canvas, Img, Image, 10 );
							}
							else
							{
								Art.FillRoundRectangle( Canvas, Teltevex.Client.TouchGUI.Style.MenuBrush, Image, Teltevex.Client.TouchGUI.Style.DefaultRoundingAmount );
							}

							// The price tag sits 5 pixels inside the image's bottom-right corner,
							// a third of the image wide and a sixth tall; image 240 gives 80 by
							// 40. The inner fill is inset 10% of that height (4), and the text a
							// further half of it (2).
							Rectangle PriceRect = new Rectangle( Image.Right - 5 - Image.Width/3, Image.Bottom - 5 - Image.Width/6, Image.Width/3, Image.Width/6 );
							Art.FillRoundRectangle( Canvas, Brushes.White, PriceRect, 0.4f );
							int Offset = (int)(PriceRect.Height * 0.1);

							Rectangle TagRect = new Rectangle( PriceRect.Left + Offset, PriceRect.Top + Offset, PriceRect.Width - Offset - Offset, PriceRect.Height - Offset - Offset );
							Art.FillRoundRectangle( Canvas, Teltevex.Client.TouchGUI.Style.GetForeBrush( TagRect ), TagRect, 0.4f );
							Offset /= 2;
							TagRect = new Rectangle( TagRect.Left + Offset, TagRect.Top + Offset, TagRect.Width - Offset - Offset, TagRect.Height - Offset - Offset );
							Art.DrawTextInMiddle( Canvas, "£" + Tools.ToMoney( Pro.SellingPrice ), TagRect.Height * 0.5f, Teltevex.Client.TouchGUI.Style.SymbolBrush, TagRect );

							// Clear is centred on the left quarter of the column and View on the
							// right quarter, both just below the image.
							MyButtons[i].Render( Canvas, ClipRectangle, Border.Left + Border.Width/4, Image.Bottom + Teltevex.Client.TouchGUI.Style.DefaultMargin/2, Image.Width, IsPrinter );
							MyView[i].Render( Canvas, ClipRectangle, Border.Left + 3*Border.Width/4, Image.Bottom + Teltevex.Client.TouchGUI.Style.DefaultMargin/2, Image.Width, IsPrinter );

							// The spec table starts one margin plus the button height below the
							// image.
							Bottom = new Rectangle( Top.Left, Image.Bottom + Teltevex.Client.TouchGUI.Style.DefaultMargin + MyButtons[i].Size.Height, Top.Width, MySize.Height );
							MyTables[i].Render( Canvas, ClipRectangle, Bottom.Left + Bottom.Width/2, Bottom.Top, Bottom.Width, IsPrinter );
						}
						else
						{
							// Only the first empty slot is drawn, with help text and its Menu
							// button; the break leaves later slots blank.
							Art.FillRoundRectangle( Canvas, Teltevex.Client.TouchGUI.Style.MenuBrush, Border, Teltevex.Client.TouchGUI.Style.DefaultRoundingAmount );

							MyHelp[i].TextBrush = Teltevex.Client.TouchGUI.Style.TextBrush;

							MyHelp[i].Render( Canvas, ClipRectangle, Border.Left + Border.Width/2, Border.Top + Teltevex.Client.TouchGUI.Style.DefaultMargin/2, Border.Width - Teltevex.Client.TouchGUI.Style.DefaultMargin, IsPrinter );
							MyView[i].Render( Canvas, ClipRectangle, Border.Left + Border.Width/2, Border.Top + Teltevex.Client.TouchGUI.Style.DefaultMargin + MyHelp[i].Size.Height, Border.Width, IsPrinter );

							break;
						}
					}
				}
			}
			else if ( Error != null )
			{
				Error.Render( Canvas, ClipRectangle, Center, TopPosY + Teltevex.Client.TouchGUI.Style.DefaultMargin, FinalWide, IsPrinter );
			}
		}

		public Rectangle Bounds
		{
			get { return MyBounds; }
		}

		public IMouseElement OnMouseDown( int X, int Y )
		{
			IMouseElement Next;

			// The first button that claims the point wins; Clear buttons are tested before View
			// buttons in each column. The warning has no buttons.
			for ( int i = 0; i < 4 && Error == null; i++ )
			{
				Next = MyButtons[i].OnMouseDown( X, Y );

				if ( Next != null )
				{
					return Next;
				}

				Next = MyView[i].OnMouseDown( X, Y );

				if ( Next != null )
				{
					return Next;
				}
			}

			return null;
		}

		public void OnMouseUp( int X, int Y )
		{
		}
	}
}
