/*
 * Shows the subcategories of one product category as a paged grid of touch buttons, each with a
 * name, an image and a product count. The constructor reads its settings from an XML node and
 * attaches to a product database, whose download event later refills the category list on the
 * page's thread. Measure, then Render, fix the bounds and page count, and OnMouseDown works the
 * same grid geometry back to find which button was pressed. OnMouseUp then navigates either to a
 * product list or straight to a single product, depending on how many products that subcategory
 * holds.
 */
namespace Teltevex.KioskLibrary.TouchControls {
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Xml;
	using System;

	using Teltevex.KioskLibrary.Data;
	using Teltevex.Client.TouchGUI;
	using Teltevex.Client;
	using Teltevex.Client.GUI;

	/// <summary>
	/// Sub Category Element.
	/// </summary>
	internal class SubCategoriesElement : IElement, IMouseElement {
		Size MySize;
		ButtonElement MyPrevious;
		ButtonElement MyNext;
		Rectangle MyBounds;
		AlignTypes MyAlign = AlignTypes.Left;
		string MySrc = null;
		string MyType = "xml";
		ProductDatabase MyProducts = null;
		/// <summary>
		/// Set only when no "src" attribute is given; while set, Measure and Render show this
		/// warning instead of the grid.
		/// </summary>
		IconElement Error = null;
		List<Category> MyCategories = null;
		string MyText = null;
		/// <summary>
		/// Index into Categories of the button pressed since the last mouse up, or -1 when none is
		/// pressed; Render highlights it.
		/// </summary>
		int Selected = -1;
		/// <summary>
		/// Sum of the Count of every subcategory, drawn as the badge beside the title when above
		/// zero.
		/// </summary>
		int MyCount = 0;
		string MyCategory = null;
		string MyProductListUrl = null;
		string MyProductUrl = null;
		string MySearch = null;
		PageViewer OwnerPage = null;
		IconElement MyHelp = null;
		/// <summary>
		/// Number of grid pages, recomputed by Arrange; MyPage is the zero-based page shown and
		/// stays below MyPages.
		/// </summary>
		int MyPages = 1;
		int MyPage = 0;

		/// <summary>
		/// Construct a new nodes element based on an Xml Node.
		/// </summary>
		/// <param name="NewPage">New page.</param>
		/// <param name="NewNode">New node.</param>
		public SubCategoriesElement(PageViewer NewPage, XmlNode NewNode) {
			Application.DoEvents();//otherwise we dont get a window handle!
			OwnerPage = NewPage;
			MyHelp = new IconElement(NewPage, Language.Get("SubCategoriesHelp"), "Help");
			MyHelp.FontSize = FontSizes.Small;
			MyHelp.Align = AlignTypes.Left;

			MyPrevious = new ButtonElement(NewPage);
			MyNext = new ButtonElement(NewPage);

			// An align value that Enum.Parse rejects is ignored, so the element keeps Left
			// alignment.
			if (NewNode.Attributes["align"] != null) {
				try {
					MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				} catch { }
			}

			if (NewNode.Attributes["type"] != null) {
				MyType = NewNode.Attributes["type"].Value;
			}

			if (NewNode.Attributes["productlisturl"] != null) {
				MyProductListUrl = NewNode.Attributes["productlisturl"].Value;
			}

			if (NewNode.Attributes["producturl"] != null) {
				MyProductUrl = NewNode.Attributes["producturl"].Value;
			}

			// Reset is called only after the download handler is attached, so a download that
			// Reset starts cannot complete unobserved.
			if (NewNode.Attributes["src"] != null) {
				MySrc = NewNode.Attributes["src"].Value;
				MyProducts = ProductDatabases.Get(NewPage.Url, MySrc, MyType);
				MyProducts.OnDownloaded += new Client.GUI.ThreadSafe.VEmpty(MyProducts_OnDownloaded);
				MyProducts.Reset();
			}

			if (NewNode.Attributes["search"] != null) {
				MySearch = NewNode.Attributes["search"].Value;
				// The search is passed on to the database only when one was created, which needs
				// "src" to come before it in this sequence.
				if (MyProducts != null) MyProducts.AddSearch(MySearch);
			}

			// Category reads back the value just stored, so the subcategory list and total count
			// are ready before the first download event.
			if (NewNode.Attributes["category"] != null) {
				MyCategory = NewNode.Attributes["category"].Value;
				if (!string.IsNullOrEmpty(MyCategory) && MyProducts != null) {
					MyCategories = MyProducts.GetSubCategories(Category);
					MyCount = 0;
					for (int i = 0; i < MyCategories.Count; i++) {
						MyCount += MyCategories[i].Count;
					}
				}
			}

			// Paging buttons get their symbols and click handlers only when there is a database,
			// since without one only the warning is drawn.
			if (MyProducts == null) {
				Error = new IconElement(NewPage, Language.Get("ProductsInvalid"), "Warning");
			} else {
				MyPrevious.Symbol = Symbols.Back;
				MyPrevious.ButtonSize = ButtonSizes.XSmall;
				MyPrevious.OnClick += new Client.GUI.ThreadSafe.VEmpty(MyPrevious_OnClick);
				MyNext.Symbol = Symbols.Forward;
				MyNext.ButtonSize = ButtonSizes.XSmall;
				MyNext.OnClick += new Client.GUI.ThreadSafe.VEmpty(MyNext_OnClick);
			}
		}

		public AlignTypes Align {
			get { return MyAlign; }
		}

		/// <summary>
		/// Horizontal shift for the alignment; for example, centred with FinalWide 800 and a
		/// measured width of 600 gives (800-600)/2 = 100.
		/// </summary>
		int Offset(int FinalWide) {
			switch (MyAlign) {
				case AlignTypes.Center: return (FinalWide - MySize.Width) / 2;
				case AlignTypes.Right: return FinalWide - MySize.Width;
				default: return 0;
			}
		}

		public string Category {
			get { return MyCategory; }
			set { MyCategory = value; }
		}

		public string Search {
			get { return MySearch; }
			set { MySearch = value; }
		}

		public string ProductListUrl {
			get {
				return MyProductListUrl;
			}
			set {
				MyProductListUrl = value;
			}
		}

		public string ProductUrl {
			get {
				return MyProductUrl;
			}
			set {
				MyProductUrl = value;
			}
		}

		public Size Size {
			get { return MySize; }
		}

		/// <summary>
		/// Removal matches the attached handler because delegates to the same method on the same
		/// instance compare equal.
		/// </summary>
		public void Dispose() {
			if (MyProducts != null) MyProducts.OnDownloaded -= new Client.GUI.ThreadSafe.VEmpty(MyProducts_OnDownloaded);
		}

		/// <summary>
		/// A catalogue downloaded on its own thread is shown once it has loaded, on the page's thread.
		/// </summary>
		void MyProducts_OnDownloaded() {
			// The event can arrive on the download thread, so the call is re-posted to the page's
			// thread and this pass returns at once.
			if (OwnerPage.InvokeRequired) {
				OwnerPage.BeginInvoke(new Client.GUI.ThreadSafe.VEmpty(MyProducts_OnDownloaded));
				return;
			}
			// Assigning through the property clears the selection, recounts products and
			// recalculates pages before the page is redrawn.
			Categories = MyProducts.GetSubCategories(Category);
			OwnerPage.Refresh();
		}

		public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter) {

			if (Error != null) {
				MySize = Error.Measure(Canvas, Wide, High, IsPrinter);
				// One margin above and one below the warning, matching the DefaultMargin offset
				// Render uses when drawing it.
				MySize.Height += Style.DefaultMargin * 2;
			} else {
				//we just do an all-in test, so we gotta fill the whole area.. but that's fine..
				MySize = new Size(Wide, High);

				MyNext.Measure(Canvas, Wide, High, IsPrinter);
				MyPrevious.Measure(Canvas, Wide, High, IsPrinter);
				// Same width as HelpRect in Render: the area left after the title (a fifth), the
				// paging controls (a quarter), three margins and the count badge.
				MyHelp.Measure(Canvas, Wide - (Wide / 5) - (Wide / 4) - (Style.DefaultMargin * 3) - Style.DefaultBarHeight, High, IsPrinter);
			}
			return MySize;
		}

		void MyNext_OnClick() {
			MyPage++;
			// Wraps around; with three pages, Next on page 2 goes to 3, which equals MyPages, so
			// it returns to page 0.
			if (MyPage == MyPages) MyPage = 0;
			OwnerPage.Invalidate();
		}

		void MyPrevious_OnClick() {
			MyPage--;
			// Going back from page 0 wraps to the last page, MyPages - 1.
			if (MyPage < 0) MyPage = MyPages - 1;
			OwnerPage.Invalidate();
		}

		/// <summary>
		/// Uses the same square-cell geometry as Render and OnMouseDown; all three must change
		/// together or taps will miss the drawn buttons.
		/// </summary>
		void Arrange() {
			if (Categories != null && Categories.Count > 0) {
				//calculate how many pages we are going to need
				Rectangle InRect = new Rectangle(Bounds.Left, Bounds.Top + Style.DefaultBarHeight + Style.DefaultMargin / 2, Bounds.Width, Bounds.Height - Style.DefaultBarHeight - Style.DefaultMargin / 2);
				// Cells are a quarter of the inner height; with a margin of 10 and bar height of
				// 40, a 400 high area gives 355 inner, (355+5)/4 = 90 per cell.
				int High = (InRect.Height + Style.DefaultMargin / 2) / 4;
				int Wide = High;

				int Columns = (int)Math.Floor((InRect.Width + (Style.DefaultMargin / 2f)) / Wide);
				int Rows = (int)Math.Floor((InRect.Height + (Style.DefaultMargin / 2f)) / High);
				int Buttons = Columns * Rows;

				// Continuing that example, an 800 wide area holds floor(805/90) = 8 columns and 4
				// rows, so 50 categories need ceil(50/32) = 2 pages.
				MyPages = (int)Math.Ceiling(Categories.Count / (float)Buttons);
				// If the list shrank, the current page could fall beyond the end, so it resets to
				// the first page.
				if (MyPage >= MyPages) MyPage = 0;
			}
		}

		public List<Category> Categories {
			get { return MyCategories; }
			// Selected is cleared because indexes into the old list do not match the new one.
			set {
				Selected = -1;
				MyCategories = value;
				MyCount = 0;
				for (int i = 0; i < MyCategories.Count; i++) MyCount += MyCategories[i].Count;
				Arrange();
			}
		}

		public string Text {
			get { return MyText; }
			set { MyText = value; }
		}

		/// <summary>
		/// Render the element.
		/// </summary>
		/// <param name="Canvas">Canvas to draw on.</param>
		/// <param name="ClipRectangle">Clipping rectangle matching the canvas.</param>
		/// <param name="Center">Center we should be printed in on this line.</param>
		/// <param name="TopPosY">Position we should start printing at.</param>
		/// <param name="FinalWide">Width allocated to this element.</param>
		/// <param name="IsPrinter">True if this is a printable receipt.</param>
		public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int TopPosY, int FinalWide, bool IsPrinter) {
			// Bounds must be set before Arrange and the paging controls, which both read it.
			MyBounds = new Rectangle(Center - (FinalWide / 2), TopPosY, FinalWide, MySize.Height);
			Arrange();
			if (MyProducts != null) {
				int ActLeft = Center - (FinalWide / 2);
				int Inset = 0;

				Rectangle TitleRect = new Rectangle(ActLeft, TopPosY, FinalWide / 5, Style.DefaultBarHeight);
				Art.FillRoundRectangle(Canvas, Style.TitleBrush, TitleRect, Style.DefaultRoundingAmount);
				// The title shows Text when set, otherwise the category name.
				if (string.IsNullOrEmpty(Text)) {
					Art.DrawTextInMiddle(Canvas, Category, TitleRect.Height * 0.65f, Style.TitleTextBrush, TitleRect);
				} else {
					Art.DrawTextInMiddle(Canvas, Text, TitleRect.Height * 0.65f, Style.TitleTextBrush, TitleRect);
				}

				Rectangle HelpRect = new Rectangle(ActLeft + (FinalWide / 5) + Style.DefaultMargin + Style.DefaultBarHeight, TopPosY, FinalWide - (FinalWide / 5) - (FinalWide / 4) - (Style.DefaultMargin * 3) - Style.DefaultBarHeight, Style.DefaultBarHeight);
				MyHelp.Render(Canvas, ClipRectangle, HelpRect.Left + (HelpRect.Width / 2), HelpRect.Top, HelpRect.Width, IsPrinter);

				//show the total number of products
				Rectangle CountRect;
				// Three nested circles: white outer, a coloured one inset by 10%, then half that
				// inset for the text; a 40 wide badge gives 32, then a 28 wide text area.
				if (MyCount > 0) {
					CountRect = new Rectangle(TitleRect.Right + Style.DefaultMargin / 2, TopPosY, Style.DefaultBarHeight, Style.DefaultBarHeight);
					Canvas.FillEllipse(Brushes.White, CountRect);
					Inset = (int)(CountRect.Width * 0.1);
					Rectangle ellipse = new Rectangle(CountRect.Left + Inset, CountRect.Top + Inset, CountRect.Width - Inset - Inset, CountRect.Width - Inset - Inset);
					Canvas.FillEllipse(Style.GetForeBrush(ellipse), ellipse);
					Inset = Inset / 2;
					ellipse = new Rectangle(ellipse.Left + Inset, ellipse.Top + Inset, ellipse.Width - Inset - Inset, ellipse.Width - Inset - Inset);
					Art.DrawTextInMiddle(Canvas, MyCount.ToString(), ellipse.Height * 0.5f, Style.SymbolBrush, ellipse);
				}

				// Paging controls sit in the right quarter of the element and appear only when
				// more than one page exists.
				if (MyPages > 1) {
					Rectangle PageCount = new Rectangle(Bounds.Right - Bounds.Width / 4 + MyPrevious.Size.Width - Style.ShadowWidth / 2, TopPosY, (Bounds.Width / 4) - MyPrevious.Size.Width - MyNext.Size.Width, Style.DefaultBarHeight);
					// The "Page x of y" label is left out when the space between the buttons is 50
					// pixels or less.
					if (PageCount.Width > 50) {
						Art.FillRoundRectangle(Canvas, Style.MenuBrush, PageCount, Style.DefaultRoundingAmount);
						Art.DrawTextInMiddle(Canvas, "Page " + (MyPage + 1) + " of " + MyPages, PageCount.Height * 0.65f, Style.TextBrush, PageCount);
					}
					MyNext.Render(Canvas, ClipRectangle, Bounds.Right - (MyNext.Size.Width / 2), TopPosY, MySize.Height, IsPrinter);
					MyPrevious.Render(Canvas, ClipRectangle, Bounds.Right + (MyNext.Size.Width / 2) - (Bounds.Width / 4), TopPosY, MySize.Height, IsPrinter);
				}

				if (Categories != null && Categories.Count > 0) {

					// now draw the category buttons.
					Rectangle InRect = new Rectangle(ActLeft, TopPosY + Style.DefaultBarHeight + Style.DefaultMargin / 2, FinalWide, MySize.Height - Style.DefaultBarHeight - Style.DefaultMargin / 2);
					// This geometry has to match Arrange and OnMouseDown exactly.
					int High = (InRect.Height + Style.DefaultMargin / 2) / 4;
					int Wide = High;
					int Column = 0;
					int Row = 0;
					int Columns = (int)Math.Floor((FinalWide + (Style.DefaultMargin / 2f)) / Wide);
					int Rows = (int)Math.Floor((InRect.Height + (Style.DefaultMargin / 2f)) / High);
					int Buttons = Columns * Rows;
					int Left = 0;
					// When fewer buttons fit than a single row holds, the buttons keep their
					// square width and are centred.
					if (Buttons < Columns) {
						Left = ((FinalWide - Wide * Buttons) / 2) + (Style.DefaultMargin / 4);
					} else {
						// Otherwise the cell width is stretched so the columns fill the whole
						// width, keeping the row height.
						Wide = (FinalWide + (Style.DefaultMargin / 2)) / Columns;
						Left = ((FinalWide - Wide * Columns) / 2) + (Style.DefaultMargin / 4);
					}
					// Drawing starts at the first category of the current page; for page 1 with 32
					// buttons per page, at index 32.
					for (int i = MyPage * Buttons; i < Categories.Count; i++) {
						Rectangle Box = new Rectangle(ActLeft + Left + (Column * Wide), InRect.Top + (Row * High), Wide - (Style.DefaultMargin / 2), High - (Style.DefaultMargin / 2));
						if (Selected == i) {
							Art.FillRoundRectangle(Canvas, Style.GetForeBrush(Box), Box, Style.DefaultRoundingAmount);
						} else {
							Art.FillRoundRectangle(Canvas, Style.MenuBrush, Box, Style.DefaultRoundingAmount);
						}
						// Name label, image and count badge are skipped on boxes 40 pixels or
						// smaller, which get only the plain background.
						if (Box.Width > 40 && Box.Height > 40) {
							Rectangle Inside = new Rectangle(Box.Left + 3, Box.Top + 3, Box.Width - 6, Style.DefaultMargin * 2);
							Art.FillRoundRectangle(Canvas, Style.GetLabelBrush(Inside), Inside, 0.325f);
							Art.DrawTextInMiddle(Canvas, Categories[i].Name, Inside.Height * 0.4f, Style.SymbolBrush, new Rectangle(Inside.Left + 2, Inside.Top + 2, Inside.Width - 4, Inside.Height - 4));

							Inside = new Rectangle(Box.Left + 3, Box.Top + 6 + Style.DefaultMargin * 2, Box.Width - 6, Box.Height - Style.DefaultMargin * 2 - 9);
							if (Inside.Height > 20) {
								// Only the image's file name is kept and looked up in the
								// database's image directory, sized to the smaller side of the
								// image area.
								Bitmap bitmap = ImageCache.GetImage(MyProducts.ImageDir + System.IO.Path.GetFileName(Categories[i].ImageName), Math.Min(Inside.Width, Inside.Height) - 4);
								if (bitmap != null) {
									Art.FillRoundRectangle(Canvas, Brushes.White, Inside, 0.325f);
									Art.DrawImageInMiddleMax(Canvas, bitmap, Inside, 0);
								}

								//show the total number of products
								CountRect = new Rectangle(Box.Right - 5 - (Wide / 4), Box.Bottom - 5 - (Wide / 4), Wide / 4, Wide / 4);
								Canvas.FillEllipse(Brushes.White, CountRect);
								Inset = (int)(CountRect.Width * 0.1);
								Rectangle ellipse = new Rectangle(CountRect.Left + Inset, CountRect.Top + Inset, CountRect.Width - Inset - Inset, CountRect.Width - Inset - Inset);
								Canvas.FillEllipse(Style.GetForeBrush(ellipse), ellipse);
								Inset = Inset / 2;
								ellipse = new Rectangle(ellipse.Left + Inset, ellipse.Top + Inset, ellipse.Width - Inset - Inset, ellipse.Width - Inset - Inset);
								Art.DrawTextInMiddle(Canvas, Categories[i].Count.ToString(), ellipse.Height * 0.5f, Style.SymbolBrush, ellipse);
							}
						}
						// Moves to the next row after the last column, and the loop stops once the
						// fourth row is filled.
						if (++Column == Columns) {
							Column = 0;
							if (++Row == 4) break;
						}
					}
				}
			} else {
				if (Error != null) Error.Render(Canvas, ClipRectangle, Center, TopPosY + Style.DefaultMargin, FinalWide, IsPrinter);
			}
		}

		/// <summary>
		/// Get the bounds of this element.
		/// </summary>
		/// <returns>Client rectangle for this element.</returns>
		public Rectangle Bounds {
			get { return MyBounds; }
		}

		/// <summary>
		/// Test mouse down.
		/// </summary>
		/// <param name="X">X coord.</param>
		/// <param name="Y">Y coord.</param>
		/// <returns>Routed interface or null.</returns>
		public IMouseElement OnMouseDown(int X, int Y) {
			// The paging buttons are tested first, and only when they are drawn, so they take
			// presses over any category box beneath them.
			if (MyPages > 1) {
				IMouseElement Mouse = MyNext.OnMouseDown(X, Y);
				if (Mouse != null) return Mouse;
				Mouse = MyPrevious.OnMouseDown(X, Y);
				if (Mouse != null) return Mouse;
			}
			if (Categories != null && Categories.Count > 0) {

				// Uses Bounds from the last Render, so a press before the first Render finds no
				// box.
				Rectangle InRect = new Rectangle(Bounds.Left, Bounds.Top + Style.DefaultBarHeight + Style.DefaultMargin / 2, Bounds.Width, MySize.Height - Style.DefaultBarHeight - Style.DefaultMargin / 2);
				int High = (InRect.Height + Style.DefaultMargin / 2) / 4;
				int Wide = High;
				int Column = 0;
				int Row = 0;
				int Columns = (int)Math.Floor((Bounds.Width + (Style.DefaultMargin / 2f)) / Wide);
				int Rows = (int)Math.Floor((InRect.Height + (Style.DefaultMargin / 2f)) / High);
				int Buttons = Columns * Rows;
				int Left = 0;
				if (Buttons < Columns) {
					Left = ((Bounds.Width - Wide * Buttons) / 2) + (Style.DefaultMargin / 4);
				} else {
					Wide = (Bounds.Width + (Style.DefaultMargin / 2)) / Columns;
					Left = ((Bounds.Width - Wide * Columns) / 2) + (Style.DefaultMargin / 4);
				}
				for (int i = MyPage * Buttons; i < Categories.Count; i++) {
					Rectangle Box = new Rectangle(InRect.Left + Left + (Column * Wide), InRect.Top + (Row * High), Wide - (Style.DefaultMargin / 2), High - (Style.DefaultMargin / 2));
					// The press is only recorded here; navigation waits for the mouse up.
					if (Box.Contains(X, Y)) {
						Selected = i;
						Sounds.Play(SoundEvents.Click);
						// Returning this element routes the following mouse up here.
						return this;
					}
					if (++Column == Columns) {
						Column = 0;
						if (++Row == 4) break;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Mouse up event.
		/// </summary>
		/// <param name="X">Mouse x.</param>
		/// <param name="Y">Mouse y.</param>
		public void OnMouseUp(int X, int Y) {
			if (Selected > -1) {
				int Index = Selected;
				// Selected is cleared before navigating, so the highlight is gone when the page
				// redraws.
				Selected = -1;

				string TailSearch = null;
				if (!string.IsNullOrEmpty(Search)) {
					TailSearch = "&Search=" + Tools.UrlEncode(Search);
				}

				//check if we have one product in this category.
				List<Product> Products = MyProducts.GetProducts(Category, Categories[Index].Name);
				// With more than one product the product list page opens with the category,
				// subcategory and any search; with none, nothing happens.
				if (Products.Count > 1) {
					if (!string.IsNullOrEmpty(ProductListUrl)) {
						OwnerPage.Navigate(ProductListUrl + "?Category=" + Tools.UrlEncode(Category) + "&SubCategory=" + Tools.UrlEncode(Categories[Index].Name) + TailSearch);
					}
				} else if (Products.Count == 1) {
					if (!string.IsNullOrEmpty(ProductUrl)) {
						OwnerPage.Navigate(ProductUrl + "?Id=" + Products[0].Id.ToString());
					}
				}
			}
		}
	}
}
