/*
 * Shows a product catalogue's categories as a paged grid of touch tiles, each with a name, picture
 * and item count, under a title bar that also holds help text, a total count badge and page
 * arrows. The constructor reads the XML node's attributes, gets the catalogue from
 * ProductDatabases and loads its categories through the Categories setter, which clears the
 * selection, sums the counts and recomputes the page count. Render lays out the grid from the
 * height Measure stored, and OnMouseDown repeats the same tile arithmetic so that a touch lands on
 * the tile drawn there. Releasing a pressed tile navigates to a sub-category list, a product list
 * or a single product page, depending on how many entries the catalogue holds under that category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.TouchGUI;
using Teltevex.KioskLibrary.Data;

namespace Teltevex.KioskLibrary.TouchControls
{
    class CategoriesElement : IElement, IMouseElement
    {
        /// <summary>
        /// Set by Measure: the full width and height offered, or the error icon's size plus margins
        /// when no catalogue loaded.
        /// </summary>
        Size MySize;

        ButtonElement MyPrevious;
        ButtonElement MyNext;
        /// <summary>
        /// Recorded by Render and read by Arrange and OnMouseDown, so hit tests use the position of
        /// the last draw.
        /// </summary>
        Rectangle MyBounds;
        /// <summary>
        /// Created only when no catalogue was loaded; Measure and Render then show this icon
        /// instead of the grid.
        /// </summary>
        IconElement Error = null;
        PageViewer OwnerPage = null;
        IconElement MyHelp = null;

        AlignTypes MyAlign = AlignTypes.Left;

        string MySrc = null;
        string MyType = "xml";

        ProductDatabase MyProducts = null;
        List<Category> MyCategories = null;
        string MyText = "Menu";
        /// <summary>
        /// Page count from Arrange, rounded up; the arrows and page label appear only when it
        /// exceeds one.
        /// </summary>
        int MyPages = 1;
        /// <summary>
        /// Zero-based page index, wrapped by the arrow handlers and reset by Arrange when it falls
        /// past the last page.
        /// </summary>
        int MyPage = 0;
        /// <summary>
        /// Absolute index into MyCategories of the tile pressed but not yet released, or -1 for
        /// none.
        /// </summary>
        int Selected = -1;
        /// <summary>
        /// Sum of every category's Count, shown in the title badge when above zero.
        /// </summary>
        int MyCount = 0;

        /// <summary>
        /// Navigation targets; when one is null or empty, that kind of navigation is skipped in
        /// OnMouseUp.
        /// </summary>
        string MySubCategoriesUrl = null;
        string MyProductListUrl = null;
        string MyProductUrl = null;
        string MySearch = null;

        public CategoriesElement(PageViewer NewPage, XmlNode NewNode)
        {
            // Processes pending window messages before the catalogue is fetched.
            Application.DoEvents();

            OwnerPage = NewPage;

            MyHelp = new IconElement(NewPage, Language.Get("CategoriesHelp"), "Help");
            MyHelp.FontSize = FontSizes.Small;
            MyHelp.Align = AlignTypes.Left;

            MyPrevious = new ButtonElement(NewPage);
            MyNext = new ButtonElement(NewPage);

            if (NewNode.Attributes["align"] != null)
            {
                try
                {
                    // Case-insensitive parse; an unknown value is swallowed and the alignment
                    // stays Left.
                    MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
                }
                catch { }
            }

            if (NewNode.Attributes["type"] != null)
            {
                MyType = NewNode.Attributes["type"].Value;
            }

            if (NewNode.Attributes["productlisturl"] != null)
            {
                MyProductListUrl = NewNode.Attributes["productlisturl"].Value;
            }

            if (NewNode.Attributes["producturl"] != null)
            {
                MyProductUrl = NewNode.Attributes["producturl"].Value;
            }

            if (NewNode.Attributes["subcategoriesurl"] != null)
            {
                MySubCategoriesUrl = NewNode.Attributes["subcategoriesurl"].Value;
            }

            if (NewNode.Attributes["text"] != null)
            {
                MyText = NewNode.Attributes["text"].Value;
            }

            if (NewNode.Attributes["src"] != null)
            {
                MySrc = NewNode.Attributes["src"].Value;
                MyProducts = ProductDatabases.Get(NewPage.Url, MySrc, MyType);
                // The handler is attached before Reset and the first read, so a download reported
                // later makes the categories be read again.
                MyProducts.OnDownloaded += new VEmpty(MyProducts_OnDownloaded);
                MyProducts.Reset();
                // Assigned through the setter so MyCount and MyPages are computed for the
                // unfiltered list.
                Categories = MyProducts.GetCategories();
            }

            if (NewNode.Attributes["search"] != null)
            {
                MySearch = NewNode.Attributes["search"].Value;
                if (MyProducts != null)
                {
                    MyProducts.AddSearch(MySearch);
                    // Written straight to the field, not through the setter, so MyCount and
                    // MyPages keep the values from the unfiltered read.
                    MyCategories = MyProducts.GetCategories();
                    if (MyCategories.Count == 1)
                    {//only one option so select it
                        Selected = 0;
                        // OnMouseUp runs here in the constructor, so a single matching category
                        // navigates on without the grid being used.
                        OnMouseUp(0, 0);
                    }
                }
            }

            // With no catalogue the arrow buttons stay without symbols or click handlers.
            if (MyProducts == null)
            {
                Error = new IconElement(NewPage, Teltevex.Client.Language.Get("ProductsInvalid"), "Warning");
            }
            else
            {
                MyPrevious.Symbol = Symbols.PLAY_BACKWARD;
                MyPrevious.ButtonSize = ButtonSizes.XSmall;
                MyPrevious.OnClick += new VEmpty(MyPrevious_OnClick);

                MyNext.Symbol = Symbols.PLAY_FORWARD;
                MyNext.ButtonSize = ButtonSizes.XSmall;
                MyNext.OnClick += new VEmpty(MyNext_OnClick);
            }
        }

        public int CategoryCount
        {
            get
            {
                return MyCategories.Count;
            }
        }

        public AlignTypes Align
        {
            get
            {
                return MyAlign;
            }
        }

        /// <summary>
        /// Horizontal shift for the alignment, e.g. FinalWide 800 and width 600 give 100 for Center
        /// and 200 for Right.
        /// </summary>
        private int Offset(int FinalWide)
        {
            switch (MyAlign)
            {
                case AlignTypes.Center:
                    return (FinalWide - MySize.Width) / 2;
                case AlignTypes.Right:
                    return FinalWide - MySize.Width;
                default:
                    return 0;
            }
        }

        public string Search
        {
            get
            {
                return MySearch;
            }
            set
            {
                MySearch = value;
            }
        }

        public string SubCategoriesUrl
        {
            get
            {
                return MySubCategoriesUrl;
            }
            set
            {
                MySubCategoriesUrl = value;
            }
        }

        public string ProductListUrl
        {
            get
            {
                return MyProductListUrl;
            }
            set
            {
                MyProductListUrl = value;
            }
        }

        public string ProductUrl
        {
            get
            {
                return MyProductUrl;
            }
            set
            {
                MyProductUrl = value;
            }
        }

        public Size Size
        {
            get { return MySize; }
        }

        public void Dispose()
        {
            if (MyProducts != null)
            {
                // A new delegate for the same instance method compares equal to the one added, so
                // this detaches the handler.
                MyProducts.OnDownloaded -= new VEmpty(MyProducts_OnDownloaded);
            }
        }

        /// <summary>
        /// A catalogue downloaded on its own thread is shown once it has loaded: the categories are
        /// read again and the page redrawn on the page's thread.
        /// </summary>
        void MyProducts_OnDownloaded()
        {
            // Raised off the page's thread, the handler posts itself with BeginInvoke without
            // waiting and returns; the posted call then runs the reload below.
            if (OwnerPage.InvokeRequired)
            {
                OwnerPage.BeginInvoke(new VEmpty(MyProducts_OnDownloaded));
                return;
            }
            // Going through the setter clears the selection and recomputes MyCount and MyPages
            // before the redraw.
            Categories = MyProducts.GetCategories();
            OwnerPage.Refresh();
        }

        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            if (Error != null)
            {
                MySize = Error.Measure(Canvas, Wide, High, IsPrinter);
                // One margin above and one below; Render draws the icon one margin down.
                MySize.Height += Style.DefaultMargin * 2;
            }
            else
            {
                MySize = new System.Drawing.Size(Wide, High);

                MyNext.Measure(Canvas, Wide, High, IsPrinter);
                MyPrevious.Measure(Canvas, Wide, High, IsPrinter);

                // Help width leaves a fifth for the title, a quarter for the pager and two
                // margins: Wide 1000 with margin 10 gives 1000 - 200 - 250 - 20 = 530, matching
                // HelpRect in Render.
                MyHelp.Measure(Canvas, Wide - (Wide / 5) - (Wide / 4) - (Style.DefaultMargin * 2), High, IsPrinter);
            }
            return MySize;
        }

        void MyNext_OnClick()
        {
            // Wraps past the last page to the first: with 3 pages, page 2 becomes 3 and then 0.
            MyPage++;
            if (MyPage == MyPages)
            {
                MyPage = 0;
            }
            OwnerPage.Invalidate();
        }

        void MyPrevious_OnClick()
        {
            // Wraps before the first page to the last: with 3 pages, page 0 becomes 2.
            MyPage--;
            if (MyPage < 0)
            {
                MyPage = MyPages - 1;
            }
            OwnerPage.Invalidate();
        }

        /// <summary>
        /// Computes MyPages from square tiles a quarter of the grid height high. Bounds 800x500,
        /// bar 40, margin 10: area height 455, YSize (455 + 5) / 4 = 115, XCount 805 / 115 = 7,
        /// YCount 460 / 115 = 4, so 28 tiles a page and 30 categories make 2 pages.
        /// </summary>
        private void Arrange()
        {
            if (Categories != null && Categories.Count > 0)
            {

                Rectangle MyArea = new Rectangle(Bounds.Left, Bounds.Top + Style.DefaultBarHeight + Style.DefaultMargin / 2,
                    Bounds.Width, Bounds.Height - Style.DefaultBarHeight - Style.DefaultMargin / 2);

                int YSize = (MyArea.Height + Style.DefaultMargin / 2) / 4;
                int XSize = YSize;

                int XCount = (int)Math.Floor((MyArea.Width + Style.DefaultMargin / 2f) / XSize);
                int YCount = (int)Math.Floor((MyArea.Height + Style.DefaultMargin / 2f) / YSize);

                int TotalCount = XCount * YCount;

                MyPages = (int)Math.Ceiling(((float)Categories.Count / TotalCount));

                // Keeps the current page in range when the list shrinks.
                if (!(MyPage < MyPages))
                {
                    MyPage = 0;
                }
            }
        }

        public List<Category> Categories
        {
            get
            {
                return MyCategories;
            }
            set
            {
                // Cleared because an old index would point into the replaced list.
                Selected = -1;
                MyCategories = value;

                MyCount = 0;
                // Counts 3, 5 and 0 give a badge of 8.
                for (int i = 0; i < MyCategories.Count; i++)
                {
                    MyCount += MyCategories[i].Count;
                }

                Arrange();
            }
        }

        public string Text
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
            }
        }

        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int TopPosY, int FinalWide, bool IsPrinter)
        {
            // Stored before anything else so OnMouseDown hit-tests against this draw's position.
            MyBounds = new Rectangle(Center - (FinalWide / 2), TopPosY,
                FinalWide, MySize.Height);

            // Run after MyBounds is set so the page count matches the area just drawn.
            Arrange();

            if (MyProducts != null)
            {
                int Left = Center - (FinalWide / 2);

                int Inset = 0;

                // Title takes the left fifth of the width, one bar high.
                Rectangle TitleRect = new Rectangle(Left, TopPosY,
                    FinalWide / 5, Style.DefaultBarHeight);

                Art.FillRoundRectangle(Canvas, Style.TitleBrush, TitleRect, Style.DefaultRoundingAmount);

                Art.DrawTextInMiddle(Canvas, Text, TitleRect.Height * 0.65f,
                    Style.TitleTextBrush, TitleRect);

                Rectangle HelpRect = new Rectangle(Left + FinalWide / 5 + Style.DefaultMargin, TopPosY,
                    FinalWide - (FinalWide / 5) - (FinalWide / 4) - (Style.DefaultMargin * 2), Style.DefaultBarHeight);

                MyHelp.Render(Canvas, ClipRectangle, HelpRect.Left + (HelpRect.Width / 2), HelpRect.Top, HelpRect.Width, IsPrinter);

                // Badge is a white disc, a coloured disc inset 10% of its width per side, and the
                // text in a further half inset: bar 40 gives inset 4, a 32-pixel disc, inset 2 and
                // a 28-pixel text circle.
                if (MyCount > 0)
                {
                    Rectangle CountRect = new Rectangle(TitleRect.Right + Style.DefaultMargin / 2, TopPosY,
                        Style.DefaultBarHeight, Style.DefaultBarHeight);

                    Canvas.FillEllipse(Brushes.White, CountRect);

                    Inset = (int)(CountRect.Width * 0.1f);

                    Rectangle Ellipse = new Rectangle(CountRect.Left + Inset, CountRect.Top + Inset,
                        CountRect.Width - Inset - Inset, CountRect.Width - Inset - Inset);

                    Canvas.FillEllipse(Style.GetForeBrush(Ellipse), Ellipse);

                    Inset = Inset / 2;

                    Ellipse = new Rectangle(Ellipse.Left + Inset, Ellipse.Top + Inset,
                        Ellipse.Width - Inset - Inset, Ellipse.Width - Inset - Inset);

                    Art.DrawTextInMiddle(Canvas, MyCount.ToString(), Ellipse.Height * 0.5f,
                        Style.SymbolBrush, Ellipse);
                }

                if (MyPages > 1)
                {
                    // Label sits in the right quarter between the two arrow buttons and is drawn
                    // only when wider than 50 pixels.
                    Rectangle PageLabelRect = new Rectangle(Bounds.Right - (Bounds.Width / 4) + MyPrevious.Size.Width - Style.ShadowWidth / 2, TopPosY,
                        Bounds.Width / 4 - MyPrevious.Size.Width - MyNext.Size.Width, Style.DefaultBarHeight);

                    if (PageLabelRect.Width > 50)
                    {
                        Art.FillRoundRectangle(Canvas, Style.MenuBrush, PageLabelRect, Style.DefaultRoundingAmount);

                        Art.DrawTextInMiddle(Canvas, "Page " + (MyPage + 1) + " of " + MyPages, PageLabelRect.Height * 0.65f,
                            Style.TextBrush, PageLabelRect);
                    }

                    // The x passed is the button's centre, so Next sits flush with the right edge
                    // and Previous at the left of the right quarter.
                    MyNext.Render(Canvas, ClipRectangle, Bounds.Right - MyNext.Size.Width / 2,
                        TopPosY, MySize.Height, IsPrinter);

                    MyPrevious.Render(Canvas, ClipRectangle, (Bounds.Right + MyNext.Size.Width / 2) - (Bounds.Width / 4),
                        TopPosY, MySize.Height, IsPrinter);
                }

                if (Categories != null && Categories.Count > 0)
                {

                    Rectangle MyArea = new Rectangle(Left, TopPosY + Style.DefaultBarHeight + Style.DefaultMargin / 2,
                        FinalWide, MySize.Height - Style.DefaultBarHeight - Style.DefaultMargin / 2);

                    // Same tile arithmetic as OnMouseDown; the two must stay identical or touches
                    // land on the wrong tile.
                    int YSize = (MyArea.Height + Style.DefaultMargin / 2) / 4;
                    int XSize = YSize;

                    int cx = 0;
                    int cy = 0;
                    int XCount = (int)Math.Floor((FinalWide + Style.DefaultMargin / 2f) / XSize);
                    int YCount = (int)Math.Floor((MyArea.Height + Style.DefaultMargin / 2f) / YSize);
                    int TotalCount = XCount * YCount;


                    int EdgeLeftRight = 0;
                    if (TotalCount < XCount)
                    {
                        EdgeLeftRight = (FinalWide - (XSize * TotalCount)) / 2 + Style.DefaultMargin / 4;
                    }
                    else
                    {
                        // Tiles widen so XCount columns fill the width; FinalWide 800, margin 10,
                        // XCount 7 gives XSize 805 / 7 = 115 and an edge of (800 - 805) / 2 + 2 =
                        // 0.
                        XSize = (FinalWide + Style.DefaultMargin / 2) / XCount;
                        EdgeLeftRight = (FinalWide - (XSize * XCount)) / 2 + Style.DefaultMargin / 4;
                    }

                    // Starts at the current page's first index and stops at the list end or after
                    // the fourth row.
                    for (int n = MyPage * TotalCount; n < Categories.Count; n++)
                    {
                        Rectangle TileRect = new Rectangle(Left + EdgeLeftRight + cx * XSize,
                            MyArea.Top + cy * YSize,
                            XSize - Style.DefaultMargin / 2,
                            YSize - Style.DefaultMargin / 2);

                        // The pressed tile is highlighted between press and release.
                        if (Selected == n)
                        {
                            Art.FillRoundRectangle(Canvas, Style.GetForeBrush(TileRect), TileRect, Style.DefaultRoundingAmount);
                        }
                        else
                        {
                            Art.FillRoundRectangle(Canvas, Style.MenuBrush, TileRect, Style.DefaultRoundingAmount);
                        }
                        // Label, picture and count are drawn only on tiles over 40 pixels each
                        // way.
                        if (TileRect.Width > 40 && TileRect.Height > 40)
                        {
                            Rectangle LabelRect = new Rectangle(TileRect.Left + 3, TileRect.Top + 3,
                                TileRect.Width - 6, Style.DefaultMargin * 2);

                            Art.FillRoundRectangle(Canvas, Style.GetLabelBrush(LabelRect), LabelRect, 0.325f);

                            Art.DrawTextInMiddle(Canvas, Categories[n].Name, LabelRect.Height * 0.4f,
                                Style.SymbolBrush, new Rectangle(LabelRect.Left + 2, LabelRect.Top + 2, LabelRect.Width - 4, LabelRect.Height - 4));

                            Rectangle ImageRect = new Rectangle(TileRect.Left + 3, TileRect.Top + (Style.DefaultMargin * 2) + 6,
                                TileRect.Width - 6, TileRect.Height - (Style.DefaultMargin * 2) - 9);

                            if (ImageRect.Height > 20)
                            {
                                // Looks up only the file name of ImageName in the catalogue's
                                // image folder, sized to the shorter side minus 4; the white
                                // backing is drawn only when an image is found.
                                Bitmap b = ImageCache.GetImage(MyProducts.ImageDir + Path.GetFileName(Categories[n].ImageName), Math.Min(ImageRect.Width, ImageRect.Height) - 4);
                                if (b != null)
                                {
                                    Art.FillRoundRectangle(Canvas, Brushes.White, ImageRect, 0.325f);
                                    Art.DrawImageInMiddleMax(Canvas, b, ImageRect, 0);
                                }

                                // Count badge in the bottom-right corner, a quarter of YSize
                                // across: YSize 115 gives 28, inset 2 to a 24-pixel disc, then 1
                                // to a 22-pixel text circle.
                                Rectangle CountRect = new Rectangle(TileRect.Right - 5 - (YSize / 4), TileRect.Bottom - 5 - (YSize / 4), YSize / 4, YSize / 4);

                                Canvas.FillEllipse(Brushes.White, CountRect);

                                Inset = (int)(CountRect.Width * 0.1f);

                                Rectangle Ellipse = new Rectangle(CountRect.Left + Inset, CountRect.Top + Inset,
                                    CountRect.Width - Inset - Inset, CountRect.Width - Inset - Inset);

                                Canvas.FillEllipse(Style.GetForeBrush(Ellipse), Ellipse);

                                Inset = Inset / 2;

                                Ellipse = new Rectangle(Ellipse.Left + Inset, Ellipse.Top + Inset,
                                    Ellipse.Width - Inset - Inset, Ellipse.Width - Inset - Inset);

                                Art.DrawTextInMiddle(Canvas, Categories[n].Count.ToString(), Ellipse.Height * 0.5f,
                                    Style.SymbolBrush, Ellipse);
                            }
                        }
                        cx++;
                        // Wraps to the next row after XCount tiles.
                        if (cx == XCount)
                        {
                            cx = 0;
                            cy++;
                            if (cy == 4)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (Error != null)
                {
                    // Drawn one margin down, matching the margins Measure added.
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
            // Arrow buttons get the press first, only while they are shown.
            if (MyPages > 1)
            {
                IMouseElement Mouse = MyNext.OnMouseDown(X, Y);
                if (Mouse != null)
                {
                    return Mouse;
                }
                Mouse = MyPrevious.OnMouseDown(X, Y);
                if (Mouse != null)
                {
                    return Mouse;
                }
            }

            if (Categories != null && Categories.Count > 0)
            {
                Rectangle MyArea = new Rectangle(Bounds.Left, Bounds.Top + Style.DefaultBarHeight + Style.DefaultMargin / 2,
                    Bounds.Width, MySize.Height - Style.DefaultBarHeight - Style.DefaultMargin / 2);

                int YSize = (MyArea.Height + Style.DefaultMargin / 2) / 4;
                int XSize = YSize;
                int cx = 0;
                int cy = 0;
                int XCount = (int)Math.Floor((Bounds.Width + Style.DefaultMargin / 2f) / XSize);
                int YCount = (int)Math.Floor((MyArea.Height + Style.DefaultMargin / 2f) / YSize);

                int TotalCount = XCount * YCount;


                int EdgeLeftRight = 0;
                if (TotalCount < XCount)
                {
                    EdgeLeftRight = (Bounds.Width - (XSize * TotalCount)) / 2 + Style.DefaultMargin / 4;
                }
                else
                {
                    XSize = (Bounds.Width + Style.DefaultMargin / 2) / XCount;
                    EdgeLeftRight = (Bounds.Width - (XSize * XCount)) / 2 + Style.DefaultMargin / 4;
                }

                for (int i = MyPage * TotalCount; i < Categories.Count; i++)
                {
                    Rectangle TileRect = new Rectangle(MyArea.Left + EdgeLeftRight + cx * XSize,
                        MyArea.Top + cy * YSize,
                        XSize - Style.DefaultMargin / 2,
                        YSize - Style.DefaultMargin / 2);

                    // The first tile containing the point becomes Selected by its absolute index,
                    // and this element is returned as the one that took the press.
                    if (TileRect.Contains(X, Y))
                    {
                        Selected = i;
                        Sounds.Play(SoundEvents.BUTTONDOWN);
                        return this;
                    }

                    cx++;
                    if (cx == XCount)
                    {
                        cx = 0;
                        cy++;
                        if (cy == 4)
                        {
                            break;
                        }
                    }
                }
            }
            return null;
        }

        public void OnMouseUp(int X, int Y)
        {
            if (Selected > -1)
            {
                // Copied and cleared first so the tile is unhighlighted and a second release does
                // nothing.
                int Index = Selected;
                Selected = -1;

                string searchurl = null;

                // Appended to each navigation; when null, string concatenation adds nothing.
                if (!string.IsNullOrEmpty(Search))
                {
                    searchurl = "&Search=" + Tools.UrlEncode(Search);
                }

                List<Category> cts = MyProducts.GetSubCategories(Categories[Index].Name);

                // More than one sub-category opens the sub-category page if that URL is set;
                // otherwise it falls through to the first sub-category's products.
                if (cts.Count > 1)
                {
                    if (!string.IsNullOrEmpty(SubCategoriesUrl))
                    {
                        OwnerPage.Navigate(SubCategoriesUrl + "?Category=" + Tools.UrlEncode(Categories[Index].Name) + searchurl);
                        return;
                    }
                }

                // For "Drinks" with one sub-category "All" and 4 products this opens
                // ProductListUrl?Category=Drinks&SubCategory=All; one product opens ProductUrl by
                // Id, and none does nothing.
                List<Product> prods = MyProducts.GetProducts(Categories[Index].Name, cts[0].Name);

                if (prods.Count > 1)
                {
                    if (!string.IsNullOrEmpty(ProductListUrl))
                    {
                        OwnerPage.Navigate(ProductListUrl + "?Category=" + Tools.UrlEncode(Categories[Index].Name) +
                            "&SubCategory=" + Tools.UrlEncode(cts[0].Name) + searchurl);
                        return;
                    }
                }


                if (prods.Count == 1)
                {
                    if (!string.IsNullOrEmpty(ProductUrl))
                    {
                        OwnerPage.Navigate(ProductUrl + "?Id=" + prods[0].Id);
                    }
                }
            }
        }
    }
}
