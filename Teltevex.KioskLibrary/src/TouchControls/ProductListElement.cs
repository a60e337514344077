/*
 * Shows a product catalogue as a paged grid of tiles with price badges, with a column of filter
 * menus and a reset menu along the right edge. The constructor reads settings from a page XML
 * node, gets a product database from ProductDatabases and, when both category and subcategory are
 * given, loads its products and filters at once. Choosing a filter, resetting and GoBack each
 * change the database first, then re-read the products and filters, call Arrange and invalidate
 * the owning page. Render stores the element's bounds and calls Arrange before drawing.
 * OnMouseDown repeats Render's tile arithmetic so a touch maps to the tile drawn there, and
 * OnMouseUp opens the product URL for that tile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.TouchGUI;
using System.Windows.Forms;
using Teltevex.KioskLibrary.Data;

namespace Teltevex.KioskLibrary.TouchControls
{
    class ProductListElement : IElement, IMouseElement, IHistoryElement
    {
        /// <summary>
        /// Set by Measure. Render uses its height for the bounds and the tile area, and so does
        /// OnMouseDown.
        /// </summary>
        Size MySize;
        AlignTypes MyAlign = AlignTypes.Left;
        string MySrc = null;
        string MyType = "xml";
        ProductDatabase MyProducts = null;
        /// <summary>
        /// Created only when there is no product database. While it is non-null, Measure sizes the
        /// element to this warning alone, and Render draws only the warning.
        /// </summary>
        IconElement Error = null;
        List<Product> MyProductList = null;
        string MyText = null;
        /// <summary>
        /// Index into Items of the tile pressed, or -1 for none. OnMouseDown sets it, OnMouseUp
        /// reads and clears it, and every change to the product list resets it.
        /// </summary>
        int Selected = -1;
        /// <summary>
        /// Cached Items.Count, drawn in the round badge beside the title.
        /// </summary>
        int MyCount = 0;
        ButtonElement MyPrevious;
        ButtonElement MyNext;
        /// <summary>
        /// Assigned at the start of each Render. Before the first Render it is the default empty
        /// rectangle.
        /// </summary>
        Rectangle MyBounds;
        string MyCategory = null;
        string MySubCategory = null;
        string MyProductUrl = null;
        PageViewer OwnerPage = null;
        /// <summary>
        /// A fixed pool of ten menus that is reused. Arrange shows at most the first ten filters,
        /// one per menu, and hides the rest.
        /// </summary>
        FilterMenu[] MyFilterMenus = new FilterMenu[10];
        string MySearch = null;
        List<Filter> FilterList;
        IconElement MyHelp = null;
        ResetMenu MyReset = new ResetMenu();
        /// <summary>
        /// Name of the filter whose menu was opened last. When the column runs short of height,
        /// Render never collapses this menu.
        /// </summary>
        string MyCurrentFilter = null;
        /// <summary>
        /// MyPages is recomputed by Arrange. MyPage is the zero-based page shown, and the arrow
        /// buttons wrap it around.
        /// </summary>
        int MyPages = 1;
        int MyPage = 0;

        public ProductListElement(PageViewer NewPage, XmlNode NewNode)
        {
            Application.DoEvents();
            OwnerPage = NewPage;
            MyHelp = new IconElement(NewPage, Language.Get("ProductListHelp"), "Help");
            MyHelp.FontSize = FontSizes.Small;
            MyHelp.Align = AlignTypes.Left;
            MyPrevious = new ButtonElement(NewPage);
            MyNext = new ButtonElement(NewPage);
            
            // An align value that Enum.Parse rejects is ignored, so the element stays
            // left-aligned.
            if (NewNode.Attributes["align"] != null)
            {
                try
                {
                    MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
                }
                catch
                {
                }
            }
            if (NewNode.Attributes["type"] != null)
            {
                MyType = NewNode.Attributes["type"].Value;
            }
            if (NewNode.Attributes["producturl"] != null)
            {
                MyProductUrl = NewNode.Attributes["producturl"].Value;
            }
            if (NewNode.Attributes["src"] != null)
            {
                MySrc = NewNode.Attributes["src"].Value;
                // The database is looked up by the page URL, src and type. Type is "xml" unless
                // the node sets it.
                MyProducts = ProductDatabases.Get(NewPage.Url, MySrc, MyType);
                // Lets the grid fill in once the catalogue download finishes. Dispose removes this
                // handler.
                MyProducts.OnDownloaded += new VEmpty(MyProducts_OnDownloaded);
                // A null search is always added first, then the node's search value if there is
                // one. A search attribute without src has no database to go to and is dropped.
                MyProducts.AddSearch(null);
            }
            if (NewNode.Attributes["search"] != null)
            {
                MySearch = NewNode.Attributes["search"].Value;
                if (MyProducts != null)
                {
                    MyProducts.AddSearch(MySearch);
                }
            }
            if (NewNode.Attributes["category"] != null)
            {
                MyCategory = NewNode.Attributes["category"].Value;
                if (NewNode.Attributes["subcategory"] != null)
                {
                    MySubCategory = NewNode.Attributes["subcategory"].Value;
                    // Products load here only when category is non-empty and a subcategory
                    // attribute exists. Otherwise MyProductList stays null until the download
                    // handler assigns Items.
                    if (!String.IsNullOrEmpty(MyCategory) && MyProducts != null)
                    {
                        MyProductList = MyProducts.GetProducts(Category, SubCategory);
                        FilterList = MyProducts.GetFilters(Category, SubCategory);
                        MyCount = MyProductList.Count;
                    }
                }
            }
            // Without a database only the warning is set up. The arrow buttons get no symbol, size
            // or click handler.
            if (MyProducts == null)
            {
                Error = new IconElement(NewPage, Language.Get("ProductsInvalid"), "Warning");
            }
            else
            {
                MyPrevious.Symbol = Symbols.Left;
                MyPrevious.ButtonSize = ButtonSizes.XSmall;
                MyPrevious.OnClick += new VEmpty(MyPrevious_OnClick);
                MyNext.Symbol = Symbols.Right;
                MyNext.ButtonSize = ButtonSizes.XSmall;
                MyNext.OnClick += new VEmpty(MyNext_OnClick);
            }
            // All ten menus start hidden and share the same select and show handlers. Arrange
            // later decides which menus are visible.
            for (int I = 0; I < MyFilterMenus.Length; I++)
            {
                MyFilterMenus[I] = new FilterMenu();
                MyFilterMenus[I].Visible = false;
                MyFilterMenus[I].OnSelect += new FilterSelectHandler(ProductsMenu_OnSelect);
                MyFilterMenus[I].OnShow += new FilterShowHandler(ProductListElement_OnShow);
            }
            MyReset.OnSelect += new VEmpty(MyReset_OnSelect);
        }

        /// <summary>
        /// Opening a filter's menu makes it the current filter, so the height fitting in Render
        /// keeps it expanded. It also clears any half-made tile selection.
        /// </summary>
        void ProductListElement_OnShow(Filter Sender)
        {
            MyCurrentFilter = Sender.Name;
            Selected = -1;
            OwnerPage.Invalidate();
        }

        /// <summary>
        /// Clears every filter in the database, then makes the first remaining filter current, or
        /// null if there are none. The list is re-read and re-laid-out in the same way as after a
        /// filter choice.
        /// </summary>
        void MyReset_OnSelect()
        {
            MyProducts.ResetFilters();

            FilterList = MyProducts.GetFilters(Category, SubCategory);
            MyCurrentFilter = null;
            if (FilterList.Count > 0)
            {
                MyCurrentFilter = FilterList[0].Name;
            }
            Selected = -1;

            MyProductList = MyProducts.GetProducts(Category, SubCategory);
            MyCount = MyProductList.Count;
            Arrange();
            OwnerPage.Invalidate();
        }

        public bool GoBack()
        {
            // Only refresh when a history step was actually undone. The result also tells the
            // caller whether going back was handled here; without a database it never is.
            bool Result = MyProducts != null && MyProducts.UndoHistory();
            if (Result)
            {
                FilterList = MyProducts.GetFilters(Category, SubCategory);
                bool Found = false;
                // The current filter keeps its place if its name is still in the new list.
                // Otherwise the first filter becomes current, or null when the list is empty.
                for (int I = 0; I < FilterList.Count; I++)
                {
                    if (FilterList[I].Name == MyCurrentFilter)
                    {
                        Found = true;
                        break;
                    }
                }
                if(!Found)
                {
                    if (FilterList.Count > 0)
                    {
                        MyCurrentFilter = FilterList[0].Name;
                    }
                    else
                    {
                        MyCurrentFilter = null;
                    }
                }
                Selected = -1;
                MyProductList = MyProducts.GetProducts(Category, SubCategory);
                MyCount = MyProductList.Count;
                Arrange();
                OwnerPage.Invalidate();
            }
            return Result;
        }

        /// <summary>
        /// The chosen items' values are copied into an object array and stored in the database
        /// under the filter's name. The filters are then re-read, because applying one filter can
        /// change which filters exist.
        /// </summary>
        void ProductsMenu_OnSelect(Filter Sender, FilterItem[] Values)
        {
            object[] SetValues = new object[Values.Length];
            for (int I = 0; I < SetValues.Length; I++)
            {
                SetValues[I] = Values[I].Value;
            }
            MyProducts.AddFilter(Sender.Name, SetValues);
            FilterList = MyProducts.GetFilters(Category, SubCategory);
            // Same rule as in GoBack: keep the current filter name if it still exists, else fall
            // back to the first filter or null.
            bool Found = false;
            for (int I = 0; I < FilterList.Count; I++)
            {
                if (FilterList[I].Name == MyCurrentFilter)
                {
                    Found = true;
                    break;
                }
            }
            if (!Found)
            {
                if (FilterList.Count > 0)
                {
                    MyCurrentFilter = FilterList[0].Name;
                }
                else
                {
                    MyCurrentFilter = null;
                }
            }
            Selected = -1;
            MyProductList = MyProducts.GetProducts(Category, SubCategory);
            MyCount = MyProductList.Count;
            Arrange();
            OwnerPage.Invalidate();
        }

        public AlignTypes Align
        {
            get { return MyAlign; }
        }

        /// <summary>
        /// Example: with FinalWide 800 and MySize.Width 600, Center gives 100, Right gives 200, and
        /// Left or any other value gives 0.
        /// </summary>
        private int Offset(int FinalWide)
        {
            switch (MyAlign)
            {
                case AlignTypes.Center:
                    return (FinalWide - MySize.Width) / 2;
                case AlignTypes.Right:
                    return FinalWide - MySize.Width;
                case AlignTypes.Left:
                default:
                    return 0;
            }
        }

        public string Category { get { return MyCategory; } set { MyCategory = value; } }
        public string SubCategory { get { return MySubCategory; } set { MySubCategory = value; } }

        public string Search { get { return MySearch; } set { MySearch = value; } }

        public string ProductUrl { get { return MyProductUrl; } set { MyProductUrl = value; } }

        public System.Drawing.Size Size
        {
            get { return MySize; }
        }


        /// <summary>
        /// A new delegate built from the same target and method counts as equal, so it removes the
        /// handler added in the constructor.
        /// </summary>
        public void Dispose()
        {
            if (MyProducts != null)
            {
                MyProducts.OnDownloaded -= new VEmpty(MyProducts_OnDownloaded);
            }
        }

        /// <summary>
        /// A catalogue downloaded on its own thread is shown once it has loaded, on the page's thread.
        /// </summary>
        void MyProducts_OnDownloaded()
        {
            // When the download event arrives off the UI thread, the handler posts itself to the
            // page's thread with BeginInvoke and returns. The rest of the method therefore only
            // runs on the page's thread.
            if (OwnerPage.InvokeRequired)
            {
                OwnerPage.BeginInvoke(new VEmpty(MyProducts_OnDownloaded));
                return;
            }
            FilterList = MyProducts.GetFilters(Category, SubCategory);
            // Assigning Items, rather than the field, also clears the selection, updates the count
            // and calls Arrange.
            Items = MyProducts.GetProducts(Category, SubCategory);
            OwnerPage.Refresh();
        }

        public Size Measure(System.Drawing.Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            if (Error != null)
            {
                MySize = Error.Measure(Canvas, Wide, High, IsPrinter);
                // The warning icon's height plus a margin above and below.
                MySize.Height += Style.DefaultMargin * 2;
            }
            else
            {
                // Without an error, the element takes the full width and height it is offered.
                MySize = new Size(Wide, High);
                MyNext.Measure(Canvas, Wide, High, IsPrinter);
                MyPrevious.Measure(Canvas, Wide, High, IsPrinter);
                // This width matches HelpArea in Render: the total, minus the title's fifth, the
                // filter column's quarter, three margins and one bar width for the count badge.
                // Example: Wide 1000, margin 10, bar 40 gives 1000-200-250-30-40 = 480.
                MyHelp.Measure(Canvas, Wide - (Wide / 5) - (Wide / 4) - (Style.DefaultMargin * 3)- Style.DefaultBarHeight, High, IsPrinter);
            }
            return MySize;
        }

        void MyNext_OnClick()
        {
            MyPage++;
            // Wraps past the last page. With MyPages 3, clicks go 0, 1, 2, 0.
            if (MyPage == MyPages)
            {
                MyPage = 0;
            }
            OwnerPage.Invalidate();
        }

        void MyPrevious_OnClick()
        {
            MyPage--;
            // Wraps before the first page. From page 0 with MyPages 3 it goes to page 2.
            if (MyPage < 0)
            {
                MyPage = (MyPages - 1);
            }
            OwnerPage.Invalidate();
        }

        void Arrange()
        {
            // Computes the page count from the current Bounds and gives filters to menus. It does
            // nothing while there are no items, so the page count and menus keep their last
            // values.
            if (Items != null && Items.Count > 0)
            {
                // Tiles fill the left three quarters under the title bar. Example: bounds
                // 1000x500, bar 40, margin 10 give a clip area of 750x455.
                Rectangle ClipArea = new Rectangle(Bounds.Left, Bounds.Top + Style.DefaultBarHeight + (Style.DefaultMargin / 2),(int)( Bounds.Width *0.75), Bounds.Height - Style.DefaultBarHeight - (Style.DefaultMargin / 2));
                // Tiles are square, with four rows per height. Continuing the example, (455+5)/4 =
                // 115. BoxesDown then works out to 4 whenever BoxHigh is above 3.
                int BoxHigh = ((ClipArea.Height + (Style.DefaultMargin / 2)) / 4);
                int BoxWide = BoxHigh;

                int BoxesAcross = (int)Math.Floor(((ClipArea.Width + (Style.DefaultMargin / 2f)) / BoxWide));
                int BoxesDown = (int)Math.Floor(((ClipArea.Height + (Style.DefaultMargin / 2f)) / BoxHigh));
                int BoxesPerPage = BoxesAcross * BoxesDown;
                // Continuing the example: 755/115 floors to 6 across and 460/115 to 4 down, so 24
                // tiles per page. 50 items then give ceil(50/24) = 3 pages.
                MyPages = (int) Math.Ceiling((float)Items.Count / BoxesPerPage);
                // If the list has shrunk and the page no longer exists, the grid returns to the
                // first page.
                if (MyPage >= MyPages)
                {
                    MyPage = 0;
                }
                // Every menu is hidden first, so a shorter filter list leaves no menu showing an
                // old filter.
                for (int I = 0; I < MyFilterMenus.Length; I++)
                {
                    MyFilterMenus[I].Visible = false;
                }
                for (int I = 0; I < FilterList.Count && I < MyFilterMenus.Length; I++)
                {
                    MyFilterMenus[I].Filter = FilterList[I];
                    MyFilterMenus[I].Visible = true;
                }
            }
        }

        public List<Product> Items
        {
            get { return MyProductList; }
            // Resets the selection, recounts and re-lays-out on every assignment.
            set { Selected = -1; MyProductList = value; MyCount = MyProductList.Count; Arrange(); }
        }

        public string Text
        {
            get { return MyText; }
            set { MyText = value; }
        }

        public void Render(System.Drawing.Graphics Canvas, Rectangle ClipRectangle, int Center, int TopPosY, int FinalWide, bool IsPrinter)
        {
             // The left edge comes from the centre and the width. The height is the one Measure
             // chose.
             MyBounds = new Rectangle(Center - (FinalWide / 2), TopPosY, FinalWide, MySize.Height);
             // Called on every paint so the page count and menus follow the bounds just stored.
             Arrange();
            if (MyProducts != null)
            {
                int X = Center - (FinalWide / 2);
                int XAdd = 0;
                Rectangle TitleArea = new Rectangle(X, TopPosY, FinalWide / 5, Style.DefaultBarHeight);
                Art.FillRoundRectangle(Canvas, Style.TitleBrush, TitleArea, Style.DefaultRoundingAmount);
                // The title shows Text when it is set and the subcategory name otherwise.
                if (String.IsNullOrEmpty(Text))
                {
                    Art.DrawTextInMiddle(Canvas, SubCategory, TitleArea.Height * 0.65f, Style.TitleTextBrush, TitleArea);
                }
                else
                {
                    Art.DrawTextInMiddle(Canvas, Text, TitleArea.Height * 0.65f, Style.TitleTextBrush, TitleArea);
                }
                Rectangle HelpArea = new Rectangle(X + (FinalWide / 5) + Style.DefaultMargin + Style.DefaultBarHeight, TopPosY, FinalWide - (FinalWide / 5) - (FinalWide / 4) - (Style.DefaultMargin * 3) - Style.DefaultBarHeight, Style.DefaultBarHeight);
                MyHelp.Render(Canvas, ClipRectangle, HelpArea.Left + (HelpArea.Width/2), HelpArea.Top, HelpArea.Width,IsPrinter);
                Rectangle Container, Inner;
                // The count badge is a white circle with a coloured disc inset by 10% of its
                // diameter, and the text sits a further 5% inside. Example: bar 40 gives a 32 px
                // disc at offset 4 and a 28 px text box.
                if (MyCount > 0)
                {
                    Container = new Rectangle(TitleArea.Right + (Style.DefaultMargin / 2), TopPosY, Style.DefaultBarHeight, Style.DefaultBarHeight);
                    Canvas.FillEllipse(Brushes.White, Container);
                    XAdd = (int)(Container.Width * 0.1);
                    Inner = new Rectangle(Container.Left + XAdd, Container.Top + XAdd, Container.Width - XAdd - XAdd, Container.Width - XAdd - XAdd);
                    Canvas.FillEllipse(Style.GetForeBrush(Inner), Inner);
                    XAdd /= 2;
                    Inner = new Rectangle(Inner.Left + XAdd, Inner.Top + XAdd, Inner.Width - XAdd - XAdd, Inner.Width - XAdd - XAdd);
                    Art.DrawTextInMiddle(Canvas, MyCount.ToString(), Inner.Height * 0.5f, Style.SymbolBrush, Inner);
                }
                // The page label and arrows share the rightmost quarter. The label is drawn only
                // when more than 50 px remain between the buttons.
                if(MyPages >1)
                {
                    Rectangle PageLabelArea = new Rectangle((Bounds.Right - (Bounds.Width / 4) + MyPrevious.Size.Width - (Style.ShadowWidth / 2)), TopPosY, (Bounds.Width / 4) - MyPrevious.Size.Width - MyNext.Size.Width, Style.DefaultBarHeight);
                    if (PageLabelArea.Width > 50)
                    {
                        Art.FillRoundRectangle(Canvas, Style.MenuBrush, PageLabelArea, Style.DefaultRoundingAmount);
                        Art.DrawTextInMiddle(Canvas, "Page " + (MyPage + 1) + " of " + MyPages, PageLabelArea.Height * 0.65f, Style.TextBrush, PageLabelArea);
                    }
                    MyNext.Render(Canvas, ClipRectangle, Bounds.Right - (MyNext.Size.Width/2), TopPosY, MySize.Height, IsPrinter);
                    MyPrevious.Render(Canvas, ClipRectangle, (Bounds.Right+(MyNext.Size.Width / 2)) - (Bounds.Width / 4), TopPosY, MySize.Height, IsPrinter);
                }
                if (Items != null && Items.Count > 0)
                {
                    // Same tile area as in Arrange, but built from the X and FinalWide passed in
                    // and from MySize's height.
                    Rectangle ClipArea = new Rectangle(X, TopPosY + Style.DefaultBarHeight + (Style.DefaultMargin / 2), (int)(FinalWide * 0.75), MySize.Height - Style.DefaultBarHeight - (Style.DefaultMargin / 2));
                    int BoxHigh = ((ClipArea.Height + (Style.DefaultMargin / 2)) / 4);
                    int BoxWide = BoxHigh;
                    int XPos = 0;
                    int YPos = 0;
                    int BoxesAcross = (int)Math.Floor(((ClipArea.Width + (Style.DefaultMargin / 2f)) / BoxWide));
                    int BoxesDown = (int)Math.Floor(((ClipArea.Height + (Style.DefaultMargin / 2f)) / BoxHigh));
                    int BoxesPerPage = BoxesAcross * BoxesDown;
                    int XOffset = 0;
                    // When there are fewer tiles per page than tiles across, centre the row.
                    // Otherwise widen each tile so the row fills the width. With the numbers
                    // above, 605 / 5 = 121 wide.
                    if (BoxesPerPage < BoxesAcross)
                    {
                        XOffset = ((ClipArea.Width - (BoxWide * BoxesPerPage)) / 2) + (Style.DefaultMargin / 4);
                    }
                    else
                    {
                        BoxWide = (ClipArea.Width + (Style.DefaultMargin / 2)) / BoxesAcross;
                        // XOffset centres the pixels left over by integer division and adds a
                        // quarter margin. Example: width 750, margin 10, 6 across gives BoxWide
                        // 755/6 = 125 and XOffset 0 + 2 = 2.
                        XOffset = ((ClipArea.Width - (BoxWide * BoxesAcross)) / 2) + (Style.DefaultMargin / 4);
                    }
                    // Drawing starts at the first item of the current page. Page 1 with 24 tiles
                    // per page starts at item 24.
                    for (int I = MyPage * BoxesPerPage; I < Items.Count; I++)
                    {
                        // Each tile is shrunk by half a margin, which leaves that gap between
                        // neighbouring tiles.
                        Rectangle ItemRect = new Rectangle(X + XOffset + (XPos * BoxWide), ClipArea.Top + (YPos * BoxHigh), BoxWide - (Style.DefaultMargin / 2), BoxHigh - (Style.DefaultMargin / 2));
                        if (Selected == I)
                        {
                            Art.FillRoundRectangle(Canvas, Style.GetForeBrush(ItemRect), ItemRect, Style.DefaultRoundingAmount);
                        }
                        else
                        {
                            Art.FillRoundRectangle(Canvas, Style.MenuBrush, ItemRect, Style.DefaultRoundingAmount);
                        }
                        // The label, picture and price are drawn only on tiles larger than 40 px
                        // each way. Smaller tiles are plain rounded blocks.
                        if (ItemRect.Width > 40 && ItemRect.Height > 40)
                        {
                            Rectangle LabelArea = new Rectangle(ItemRect.Left + 3, ItemRect.Top + 3, ItemRect.Width - 6, (Style.DefaultMargin * 2));
                            Art.FillRoundRectangle(Canvas, Style.GetLabelBrush(LabelArea), LabelArea, 0.325f);
                            // The title is the brand plus the model, with underscores in the model
                            // shown as spaces.
                            string Title = Items[I].Brand + " " + Items[I].Model.Replace('_', ' ');
                            Art.DrawTextInMiddle(Canvas, Title, LabelArea.Height * 0.4f, Style.SymbolBrush, new Rectangle(LabelArea.Left + 2, LabelArea.Top + 2, LabelArea.Width - 4, LabelArea.Height - 4));
                            Rectangle ImageArea = new Rectangle(ItemRect.Left + 3, ItemRect.Top + 6 + (Style.DefaultMargin * 2), ItemRect.Width - 6, ItemRect.Height - (Style.DefaultMargin * 2) - 9);
                            if (ImageArea.Height > 20)
                            {
                                // Only the file name part of ImageName is used, joined to the
                                // database's ImageDir. The image is requested 4 px smaller than
                                // the shorter side of the image area.
                                Bitmap TitlePic = ImageCache.GetImage(MyProducts.ImageDir + System.IO.Path.GetFileName(Items[I].ImageName), Math.Min(ImageArea.Width, ImageArea.Height) - 4);

                                // If no image comes back, the tile has no picture, but the price
                                // badge below is still drawn.
                                if (TitlePic != null)
                                {
                                    Art.FillRoundRectangle(Canvas, Brushes.White, ImageArea, 0.325f);
                                    Art.DrawImageInMiddleMax(Canvas, TitlePic, ImageArea);
                                }
                                // The price badge sits in the bottom-right corner, a third of the
                                // tile height wide and a fifth high. It is inset like the count
                                // badge.
                                Container = new Rectangle(ItemRect.Right - 5 - (BoxHigh / 3), ItemRect.Bottom - 5 - (BoxHigh / 5), BoxHigh / 3, BoxHigh / 5);
                                Art.FillRoundRectangle(Canvas, Brushes.White, Container, 0.4f);
                                XAdd = (int)(Container.Height * 0.1);
                                Inner = new Rectangle(Container.Left + XAdd, Container.Top + XAdd, Container.Width - XAdd - XAdd, Container.Height - XAdd - XAdd);
                                Art.FillRoundRectangle(Canvas, Style.GetForeBrush(Inner), Inner, 0.4f);
                                XAdd /= 2;
                                Inner = new Rectangle(Inner.Left + XAdd, Inner.Top + XAdd, Inner.Width - XAdd - XAdd, Inner.Height - XAdd - XAdd);
                                Art.DrawTextInMiddle(Canvas, "£" + Tools.ToMoney(Items[I].SellingPrice), Inner.Height * 0.5f, Style.SymbolBrush, Inner);
                            }
                        }

                        XPos++;
                        if (XPos == BoxesAcross)
                        {
                            XPos = 0;
                            YPos++;
                            // Drawing stops after four rows, which matches BoxesDown, so items
                            // after this page are not drawn.
                            if (YPos == 4)
                            {
                                break;
                            }
                        }
                    }
                    // Fits the filter column to the element's height. Every visible menu first
                    // counts as expanded, and the reset menu's height is included only while any
                    // filter is set.
                    int MaxHeight = MyBounds.Height - Style.DefaultBarHeight;
                    int ExpectedHeight = 0;
                    if(MyProducts.FilterCount > 0)
                    {
                        ExpectedHeight += MyReset.GetHeight() + (Style.DefaultMargin / 2);
                    }
                    for (int I = 0; I < MyFilterMenus.Length; I++)
                    {
                        if (MyFilterMenus[I].Visible)
                        {
                            MyFilterMenus[I].Collapsed = false;
                            ExpectedHeight += MyFilterMenus[I].GetHeight() + (Style.DefaultMargin / 2);
                        }
                    }
                    int ValidMenuCount = MyFilterMenus.Length;
                    // Each pass lowers ValidMenuCount and collapses the menu in that slot, unless
                    // it is the current filter. Collapsed menus stay collapsed in later passes, so
                    // the collapsing works upward from the last slot. Slots 9 down to the visible
                    // count are hidden and change nothing. The loop ends when everything fits or
                    // the count reaches zero.
                    while (ExpectedHeight > MaxHeight)
                    {
                        ExpectedHeight = 0;
                        ValidMenuCount--;
                        if (MyProducts.FilterCount > 0)
                        {
                            ExpectedHeight += MyReset.GetHeight() + (Style.DefaultMargin / 2);
                        }
                        for (int I = 0; I < MyFilterMenus.Length; I++)
                        {
                            if (MyFilterMenus[I].Visible)
                            {
                                if (I == ValidMenuCount && MyFilterMenus[I].Filter.Name != MyCurrentFilter)
                                {
                                    MyFilterMenus[I].Collapsed = true;
                                }
                                ExpectedHeight += MyFilterMenus[I].GetHeight() + (Style.DefaultMargin / 2);
                            }
                        }
                        
                        if(ValidMenuCount <= 0 || ExpectedHeight <= MaxHeight)
                        {
                            break;
                        }
                    }
                    
                    int CurrentHeight = MyBounds.Top + Style.DefaultBarHeight + (Style.DefaultMargin / 2);
                    // The column is a quarter of the width less one margin, and its centre is
                    // placed so it lines up with the right edge.
                    int FilterWidth = (FinalWide / 4) - Style.DefaultMargin;
                    if (MyProducts.FilterCount > 0)
                    {
                        MyReset.Render(Canvas,ClipRectangle, MyBounds.Right - (FilterWidth / 2), CurrentHeight, FilterWidth, IsPrinter);
                        CurrentHeight += MyReset.GetHeight() + (Style.DefaultMargin / 2);
                    }
                    for (int I = 0; I < MyFilterMenus.Length; I++)
                    {
                        // A menu that would still run past the bottom after collapsing is not
                        // drawn, and it takes no height.
                        if (MyFilterMenus[I].Visible && CurrentHeight + MyFilterMenus[I].GetHeight() <= MyBounds.Bottom)
                        {
                            MyFilterMenus[I].Render(Canvas, ClipRectangle, MyBounds.Right - (FilterWidth / 2), CurrentHeight, FilterWidth, IsPrinter);
                            CurrentHeight += MyFilterMenus[I].GetHeight() + (Style.DefaultMargin / 2);
                        }
                    }
                }
                
            }
            else
            {
                if (Error != null)
                {
                    Error.Render(Canvas, ClipRectangle, Center, TopPosY + Style.DefaultMargin, FinalWide, IsPrinter);
                }
            }
        }

        public Rectangle Bounds
        {
            get { return MyBounds; }
        }

        public IMouseElement OnMouseDown(int X, int Y)
        {
            IMouseElement Value;
            // Hit tests run in order: page arrows (only with more than one page), reset menu,
            // tiles, filter menus. The first element that returns non-null takes the touch.
            if (MyPages > 1)
            {
                Value = MyNext.OnMouseDown(X,Y);
                if (Value != null)
                {
                    return Value;
                }
                Value = MyPrevious.OnMouseDown(X, Y);
                if (Value != null)
                {
                    return Value;
                }
            }
            if (MyProducts != null && MyProducts.FilterCount > 0)
            {
                Value = MyReset.OnMouseDown(X, Y);
                if (Value != null)
                {
                    return Value;
                }
            }
            if (Items != null && Items.Count > 0)
            {
                // Repeats Render's grid arithmetic using Bounds. Render stored Bounds from the
                // same Center and FinalWide, so this finds the tile drawn at the touch point.
                Rectangle ClipArea = new Rectangle(Bounds.Left, Bounds.Top + Style.DefaultBarHeight + (Style.DefaultMargin / 2), (int)(Bounds.Width * 0.75), MySize.Height - Style.DefaultBarHeight - (Style.DefaultMargin / 2));
                int BoxHigh = ((ClipArea.Height + (Style.DefaultMargin / 2)) / 4);
                int BoxWide = BoxHigh;
                int XPos = 0;
                int YPos = 0;
                int BoxesAcross = (int)Math.Floor(((ClipArea.Width + (Style.DefaultMargin / 2f)) / BoxWide));
                int BoxesDown = (int)Math.Floor(((ClipArea.Height + (Style.DefaultMargin / 2f)) / BoxHigh));
                int BoxesPerPage = BoxesAcross * BoxesDown;
                int XOffset = 0;
                if (BoxesPerPage < BoxesAcross)
                {
                    XOffset = ((ClipArea.Width - (BoxWide * BoxesPerPage)) / 2) + (Style.DefaultMargin / 4);
                }
                else
                {
                    BoxWide = (ClipArea.Width + (Style.DefaultMargin / 2)) / BoxesAcross;
                    XOffset = ((ClipArea.Width - (BoxWide * BoxesAcross)) / 2) + (Style.DefaultMargin / 4);
                }
                for (int I = MyPage * BoxesPerPage; I < Items.Count; I++)
                {
                    Rectangle ItemRect = new Rectangle(ClipArea.Left + XOffset + (XPos * BoxWide), ClipArea.Top + (YPos * BoxHigh), BoxWide - (Style.DefaultMargin / 2), BoxHigh - (Style.DefaultMargin / 2));
                    if (ItemRect.Contains(X, Y))
                    {
                        // Pressing a tile only records its index and plays a sound. Returning this
                        // means the release comes back to this element through OnMouseUp.
                        Selected = I;
                        Sounds.Play(SoundEvents.Selected);
                        return this;
                    }
                    XPos++;
                    if (XPos == BoxesAcross)
                    {
                        XPos = 0;
                        YPos++;
                        if (YPos == 4)
                        {
                            break;
                        }
                    }
                }
                // Filter menus are hit-tested only inside this block, so they take no touches
                // while the list is empty.
                for (int I = 0; I < MyFilterMenus.Length; I++)
                {
                    if (MyFilterMenus[I].Visible && MyFilterMenus[I].Bounds.Contains(X, Y))
                    {
                        IMouseElement Menu = MyFilterMenus[I].OnMouseDown(X, Y);
                        if (Menu != null)
                        {
                            return Menu;
                        }
                    }
                }
            }
            return null;
        }

        public void OnMouseUp(int X, int Y)
        {
            // Clears the selection, then, if a product URL is set, navigates to it with the tile's
            // product Id as the query. The release point X, Y is not used.
            if (Selected > -1)
            {
                int Index = Selected;
                Selected = -1;
                if (!String.IsNullOrEmpty(ProductUrl))
                {
                    OwnerPage.Navigate(ProductUrl + "?Id=" + Items[Index].Id.ToString());
                }
            }
        }
    }
}
