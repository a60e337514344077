/*
 * Shows one product from a product database on a kiosk touch page, or as a printable sheet. The
 * constructor reads the XML node's attributes, looks up the product and builds the child elements:
 * a two-column specification table, an optional barcode, help icons and Print/Compare buttons.
 * Measure must run before Render because it stores the description and table heights that Render
 * uses to place the barcode. Both methods switch between a wide and a narrow layout at 500 pixels.
 * OnMouseDown passes taps on to the two buttons, whose click handlers navigate the owning page.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;
using Teltevex.KioskLibrary.Data;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// Acts as a page element that draws itself and also takes mouse input, so the page can
    /// hit-test it.
    /// </summary>
    class ProductElement:IElement,IMouseElement
    {
        /// <summary>
        /// Holds the size from the last Measure call. Offset reads its width and Render reads its
        /// height to build MyBounds.
        /// </summary>
        private Size MySize=new Size();
        /// <summary>
        /// Set on each Render from the centre, top and final width, and exposed through Bounds.
        /// </summary>
        private Rectangle MyBounds=new Rectangle();
        /// <summary>
        /// Stays Left unless the node's align attribute parses as an AlignTypes name.
        /// </summary>
        private AlignTypes MyAlign=AlignTypes.Left;
        private string MySrc=null;
        /// <summary>
        /// Passed to ProductDatabases.Get together with src, so it only has an effect when a src
        /// attribute is present.
        /// </summary>
        private string MyType="xml";
        /// <summary>
        /// Stays null when the node has no src attribute. Render then draws only the Error icon
        /// instead of the product.
        /// </summary>
        private ProductDatabase MyProducts=null;
        /// <summary>
        /// Created in the constructor only when MyProducts is null. Measure and Render check it
        /// before any product layout.
        /// </summary>
        private IconElement Error=null;
        /// <summary>
        /// Read from MyProducts by id in the constructor. It stays null when no id or src is given
        /// or when the lookup returns null.
        /// </summary>
        private Product MyProduct=null;
        /// <summary>
        /// When null or empty, Render builds the title from the product's brand and model instead.
        /// </summary>
        private string MyText=null;
        private string MyCompareUrl=null;
        private string MyPrintUrl=null;
        private long MyId=0;
        /// <summary>
        /// The page these elements belong to; the button handlers call its Navigate.
        /// </summary>
        private PageViewer OwnerPage=null;
        /// <summary>
        /// Help text shown on screen. MyPrintHelp takes its place when the node has print="true".
        /// </summary>
        private IconElement MyHelp=null;
        private IconElement MyPrintHelp=null;
        private ButtonElement MyPrint=null;
        private ButtonElement MyCompare=null;
        private BarcodeElement MyBarcode=null;
        private TableElement MyTable=null;
        /// <summary>
        /// Comes from the node's print attribute and picks the print-page layout (smaller fonts, no
        /// buttons). It is a separate thing from the IsPrinter argument, which tells Measure and
        /// Render whether they are drawing to a printer.
        /// </summary>
        private bool MyIsPrint=false;
        /// <summary>
        /// DescHeight and TableHeight are cached by Measure and read by Render to place the screen
        /// barcode below the text.
        /// </summary>
        private int DescHeight=0;
        private int TableHeight=0;

        /// <summary>
        /// Builds every child element first, then applies the attributes. src is handled before id,
        /// whatever order they have in the XML, because the id lookup needs the database that src
        /// loads.
        /// </summary>
        public ProductElement(PageViewer NewPage,XmlNode NewNode)
        {
            // Lets Windows Forms handle pending messages before the build starts.
            System.Windows.Forms.Application.DoEvents();

            OwnerPage=NewPage;

            // Two columns, so each AddElement pair below becomes one row: a dark label cell
            // followed by its value cell.
            MyTable=new TableElement(NewPage);
            MyTable.Columns=2;
            MyTable.RoundBottomLeft=true;
            MyTable.RoundBottomRight=true;
            MyTable.RoundTopLeft=true;
            MyTable.RoundTopRight=true;
            MyTable.Padding=1;

            MyPrint=new ButtonElement(NewPage);
            MyPrint.Symbol=Symbols.Print;
            MyPrint.ButtonSize=ButtonSizes.Small;
            MyPrint.FontSize=FontSizes.Small;
            MyPrint.Text=Teltevex.Client.Language.Get("Print");
            // Both buttons raise click events through the VEmpty delegate. The handlers are the
            // two private methods that follow the constructor.
            MyPrint.OnClick+=new Teltevex.Client.GUI.ThreadSafe.VEmpty(MyPrint_OnClick);

            MyCompare=new ButtonElement(NewPage);
            MyCompare.Symbol=Symbols.Compare;
            MyCompare.ButtonSize=ButtonSizes.Small;
            MyCompare.FontSize=FontSizes.Small;
            MyCompare.Text=Teltevex.Client.Language.Get("Compare");
            MyCompare.OnClick+=new Teltevex.Client.GUI.ThreadSafe.VEmpty(MyCompare_OnClick);
            MyHelp=new IconElement(NewPage,Teltevex.Client.Language.Get("ProductHelp"),"Help");
            MyHelp.FontSize=FontSizes.Small;
            MyHelp.Align=AlignTypes.Left;

            MyPrintHelp=new IconElement(NewPage,Teltevex.Client.Language.Get("ProductPrintHelp"),"Help");
            MyPrintHelp.FontSize=FontSizes.XXSmall;
            MyPrintHelp.Align=AlignTypes.Left;

            if(NewNode.Attributes["align"]!=null)
            {
                try
                {
                    // Parsing ignores case. A value that is not an AlignTypes name throws, the
                    // empty catch swallows it, and the alignment stays Left.
                    MyAlign=(AlignTypes)Enum.Parse(typeof(AlignTypes),NewNode.Attributes["align"].Value,true);
                }
                catch
                {
                }
            }

            if(NewNode.Attributes["print"]!=null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any case. Any other text throws
                // FormatException out of the constructor.
                MyIsPrint=Convert.ToBoolean(NewNode.Attributes["print"].Value);
            }

            if(NewNode.Attributes["type"]!=null)
            {
                MyType=NewNode.Attributes["type"].Value;
            }

            if(NewNode.Attributes["compareurl"]!=null)
            {
                MyCompareUrl=NewNode.Attributes["compareurl"].Value;
            }

            if(NewNode.Attributes["printurl"]!=null)
            {
                MyPrintUrl=NewNode.Attributes["printurl"].Value;
            }

            if(NewNode.Attributes["src"]!=null)
            {
                MySrc=NewNode.Attributes["src"].Value;
                // Takes the database from ProductDatabases.Get using the page URL, the src value
                // and the type, then calls AddSearch with null on it.
                MyProducts=ProductDatabases.Get(NewPage.Url,MySrc,MyType);
                MyProducts.AddSearch(null);
            }

            if(NewNode.Attributes["id"]!=null)
            {
                // Convert.ToInt64 throws on text that is not a number, so a bad id stops the
                // construction.
                MyId=Convert.ToInt64(NewNode.Attributes["id"].Value);

                if(MyProducts!=null)
                {
                    MyProduct=MyProducts.GetProduct(MyId);

                    if(MyProduct!=null)
                    {
                        TextElement LabelCell=null;
                        // Rows are added in this order: Brand, then Model, then every entry of
                        // Values. Brand and Model are skipped when empty. Each label cell takes
                        // 58% of the table width.
                        if(!String.IsNullOrEmpty(MyProduct.Brand))
                        {
                            LabelCell=new TextElement(NewPage,"Brand",AlignTypes.Left);
                            LabelCell.DarkCell=true;
                            LabelCell.CellWidth="58%";
                            LabelCell.Align=AlignTypes.Left;
                            MyTable.AddElement(LabelCell);

                            MyTable.AddElement(new TextElement(NewPage,MyProduct.Brand,AlignTypes.Left));
                        }

                        if(!String.IsNullOrEmpty(MyProduct.Model))
                        {
                            LabelCell=new TextElement(NewPage,"Model",AlignTypes.Center);
                            LabelCell.DarkCell=true;
                            LabelCell.CellWidth="58%";
                            LabelCell.Align=AlignTypes.Left;
                            MyTable.AddElement(LabelCell);

                            // Underscores in the model name become spaces here, and in the title
                            // drawn by Render as well.
                            MyTable.AddElement(new TextElement(NewPage,MyProduct.Model.Replace('_',' '),AlignTypes.Left));
                        }

                        foreach(KeyValuePair<string,string> Row in MyProduct.Values)
                        {
                            LabelCell=new TextElement(NewPage,Row.Key,AlignTypes.Center);
                            LabelCell.DarkCell=true;
                            LabelCell.CellWidth="58%";
                            LabelCell.Align=AlignTypes.Left;
                            MyTable.AddElement(LabelCell);

                            MyTable.AddElement(new TextElement(NewPage,Row.Value,AlignTypes.Left));
                        }

                        // The barcode is only created when the product has an EAN, and Measure and
                        // Render skip it while it is null.
                        if(!String.IsNullOrEmpty(MyProduct.EAN))
                        {
                            MyBarcode=new BarcodeElement(NewPage);
                            MyBarcode.Code=MyProduct.EAN;
                            MyBarcode.Align=AlignTypes.Left;

                            if(!String.IsNullOrEmpty(MyBarcode.Code))
                            {
                                // An 8-character code is marked as EAN-8. Any other length keeps
                                // the barcode element's own default type.
                                if(MyBarcode.Code.Length==8)
                                {
                                    MyBarcode.Type="ean-8";
                                }
                            }
                        }
                    }

                    // The font and border are applied whenever an id and a database exist, even if
                    // no product was found for that id.
                    if(MyIsPrint)
                    {
                        MyTable.FontSize=FontSizes.XXSmall;
                    }
                    else
                    {
                        MyTable.FontSize=FontSizes.Small;
                    }
                    MyTable.Border=Borders.Light;

                }
            }

            // The warning only appears when src is missing. A src with an unknown id gives no
            // warning; Render then draws just the title bar and the help icon.
            if(MyProducts==null)
            {
                Error=new IconElement(NewPage,Teltevex.Client.Language.Get("ProductsInvalid"),"Warning");
            }

        }

        /// <summary>
        /// Goes to CompareUrl with the product id as a query. For example, "compare.xml" and id 42
        /// give "compare.xml?Id=42". Nothing happens when there is no product or no URL.
        /// </summary>
        private void MyCompare_OnClick()
        {
            if(MyProduct!=null && !String.IsNullOrEmpty(CompareUrl))
            {
                OwnerPage.Navigate(CompareUrl+"?Id="+MyProduct.Id);
            }
        }

        /// <summary>
        /// Works the same way as the compare handler but uses PrintUrl. It does nothing when the
        /// product or PrintUrl is missing.
        /// </summary>
        private void MyPrint_OnClick()
        {
            if(MyProduct!=null && !String.IsNullOrEmpty(PrintUrl))
            {
                OwnerPage.Navigate(PrintUrl+"?Id="+MyProduct.Id);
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
        /// Gives the x offset of this element inside FinalWide for its alignment. With FinalWide
        /// 800 and a measured width of 600, Center returns 100, Right returns 200, and Left or any
        /// other value returns 0.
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

        public long Id
        {
            get
            {
                return MyId;
            }
            // Setting the id only stores it. The product and table loaded by the constructor stay
            // as they are.
            set
            {
                MyId = value;
            }
        }

        public string CompareUrl
        {
            get
            {
                return MyCompareUrl;
            }
            set
            {
                MyCompareUrl = value;
            }
        }

        public string PrintUrl
        {
            get
            {
                return MyPrintUrl;
            }
            set
            {
                MyPrintUrl = value;
            }
        }

        public Size Size
        {
            get
            {
                return MySize;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Works out the height needed for the current layout. The width always stays at Wide. The
        /// computed height replaces High only when it is larger or when drawing to a printer, so on
        /// screen the element fills at least the space it is offered.
        /// </summary>
        public Size Measure(System.Drawing.Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            if (Error != null)
            {
                // The error layout is just the warning icon plus a margin above and below.
                MySize = Error.Measure(Canvas, Wide, High, IsPrinter);
                MySize.Height += Style.DefaultMargin * 2;
            }
            else
            {
                // 500 pixels or less switches to the narrow layout, where the picture, buttons,
                // table and description stack vertically. Render uses the same test.
                bool WidthIsVeryShort=Wide<=500;
                MySize = new Size(Wide, High);
                // The wide layout is split into fifths. With Wide = 1000, SideMargin is 200 and
                // the help text is measured at 1000 − 400 − DefaultMargin.
                int SideMargin=Wide/5;

                if(!MyIsPrint)
                {
                    // Only the help icon that Render will draw is measured here. The other one
                    // keeps whatever size it already has.
                    MyHelp.Measure(Canvas,Wide-SideMargin-SideMargin-Style.DefaultMargin, High, IsPrinter);
                    MyPrint.Measure(Canvas,Wide, High, IsPrinter);
                    MyCompare.Measure(Canvas,Wide, High, IsPrinter);
                }
                else
                {
                    if(WidthIsVeryShort)
                    {
                        MyPrintHelp.Measure(Canvas, Wide, High, IsPrinter);
                    }
                    else
                    {
                        MyPrintHelp.Measure(Canvas,Wide - SideMargin - SideMargin - Style.DefaultMargin, High, IsPrinter);
                    }
                }

                if (MyProduct != null)
                {
                    // In the wide layout the picture takes two fifths of the width with a 2:3
                    // height-to-width ratio. For Wide = 1000 it is 400 × 300. In the narrow layout
                    // it spans the width minus two margins, is 0.6 × Wide tall, and starts below
                    // the help text and the title bar.
                    Rectangle ViewRect = new Rectangle(0, 0, 2*(Wide/5),(int) ((Wide/5)*1.5));

                    if(WidthIsVeryShort)
                    {
                        ViewRect=new Rectangle(0,MyHelp.Size.Height+MyPrintHelp.Size.Height+(int)(Style.DefaultBarHeight*TextAdjust),
                            Wide-Style.DefaultMargin-Style.DefaultMargin,(int)(Wide*0.6));
                    }

                    Rectangle SideRect=new Rectangle(ViewRect.Right+Style.DefaultMargin,
                        (MyHelp.Size.Height+MyPrintHelp.Size.Height)+(int)(Style.DefaultMargin*2*TextAdjust)+Style.DefaultBarHeight+2,
                        Wide-Style.DefaultMargin-ViewRect.Width,ViewRect.Width);

                    Size DescSize;
                    if(WidthIsVeryShort)
                    {
                        // The description is measured at 80% of TextSize, the same font Render
                        // uses. Narrow layouts measure it across the full width; wide layouts
                        // measure it in the space beside the picture.
                        DescSize=TextArt.Measure(MyProduct.Description, Style.GetFont(TextSize*0.8F),Canvas,
                            Wide-Style.DefaultMargin-Style.DefaultMargin, true);
                    }
                    else
                    {
                        DescSize=TextArt.Measure(MyProduct.Description, Style.GetFont(TextSize*0.8F),Canvas,
                            Wide-Style.DefaultMargin-ViewRect.Width, true);
                    }
                    DescHeight=DescSize.Height;

                    // The table is measured at the picture width because Render draws it in the
                    // picture's column.
                    TableHeight=MyTable.Measure(Canvas, ViewRect.Width, High, IsPrinter).Height;

                        // Adds up the space for the picture, the margins and the section header
                        // line that sits under it. TextAdjust shrinks the header on print pages.
                        int ViewHeight=ViewRect.Bottom+Style.DefaultMargin+(int)(Style.DefaultMargin*4*TextAdjust);
                        if(WidthIsVeryShort)
                        {
                            // The narrow layout stacks more bands, so it needs three extra
                            // margins. On screen it also needs room for the button row below the
                            // picture.
                            ViewHeight+=Style.DefaultMargin*3;
                            // On screen the buttons sit under the picture.
                            if(!MyIsPrint)
                            {
                                ViewHeight+=MyPrint.Size.Height+Style.DefaultMargin/2;
                            }
                        }

                        if(MyBarcode!=null)
                        {
                            // The barcode is measured at the full width because Render draws it
                            // centred across the element.
                            MyBarcode.Measure(Canvas,Wide,High,IsPrinter);
                            if(WidthIsVeryShort)
                            {
                                // The narrow layout stacks everything, so the heights are summed.
                                ViewHeight+=DescHeight+TableHeight+Style.DefaultMargin+MyBarcode.Size.Height;
                            }
                            else
                            {
                                // The wide layout puts the description beside the table and
                                // barcode, so the taller column wins. For example, description 300
                                // against table 200 + margin 10 + barcode 60 = 270 gives 300.
                                ViewHeight+=Math.Max(DescHeight,TableHeight+Style.DefaultMargin+MyBarcode.Size.Height);
                            }
                        }
                        else
                        {
                            if(WidthIsVeryShort)
                            {
                                ViewHeight+=DescHeight+TableHeight; 
                            }
                            else
                            {
                                ViewHeight += Math.Max(DescHeight, TableHeight);
                            }
                        }

                    // A printer gets the exact content height, even when it is less than the space
                    // offered.
                    if (ViewHeight > MySize.Height || IsPrinter)
                    {
                        MySize.Height = ViewHeight;
                    }
                }
            }

            return MySize;
        }

        private void Arrange()
        {
        }

        /// <summary>
        /// Replacing the product changes what the title, image and prices show. The table and
        /// barcode keep the rows built in the constructor.
        /// </summary>
        public Product Product
        {
            get
            {
                return MyProduct;
            }
            set
            {
                MyProduct = value;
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

        /// <summary>
        /// Draws the element with its horizontal centre at Center. It relies on the sizes and the
        /// cached DescHeight and TableHeight from the last Measure, so Measure must be called first
        /// for the same width.
        /// </summary>
        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int TopPosY, int FinalWide, bool IsPrinter)
        {
            bool WidthIsVeryShort=FinalWide<=500;

            MyBounds = new Rectangle(Center - FinalWide / 2, TopPosY, FinalWide, MySize.Height);

            Arrange();

            if (MyProducts != null)
            {
                // Wide layout: the picture fills the left two fifths, and the title, help and
                // description fill the right three fifths. With FinalWide = 1000, Fifth is 200 and
                // the title bar starts at 400 + DefaultMargin from the left edge.
                int LeftPosX = Center - FinalWide / 2;
                int Fifth = FinalWide / 5;

                Rectangle ProductNameRect = new Rectangle(LeftPosX + 2*Fifth+Style.DefaultMargin, TopPosY, (3*Fifth)-Style.DefaultMargin, Style.DefaultBarHeight);

                if (WidthIsVeryShort)
                {
                    // In the narrow layout the title spans the full width, below both help icons.
                    ProductNameRect = new Rectangle(LeftPosX, TopPosY + MyHelp.Size.Height + MyPrintHelp.Size.Height,
                        FinalWide, (int)(Style.DefaultBarHeight*TextAdjust));
                }

                //Title
                if (IsPrinter)
                {
                    // Printed titles get no coloured bar. The narrow printed layout centres the
                    // title; the wide one uses DrawTextInBox.
                    if (WidthIsVeryShort)
                    {
                        if (String.IsNullOrEmpty(Text) && MyProduct != null)
                        {
                            // When no Text is set, the title is the brand, a space, and the model
                            // with underscores shown as spaces. The text height is 65% of the bar
                            // height.
                            Canvas.DrawTextInMiddle((MyProduct.Brand+' '+MyProduct.Model.Replace('_',' ')), ProductNameRect.Height * 0.65F,
                                Style.TextBrush, ProductNameRect);
                        }
                        else
                        {
                            Canvas.DrawTextInMiddle(Text, ProductNameRect.Height * 0.65F,
                                Style.TextBrush, ProductNameRect);
                        }
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(Text) && MyProduct != null)
                        {
                            Canvas.DrawTextInBox ((MyProduct.Brand+' '+MyProduct.Model.Replace('_',' ')), ProductNameRect.Height * 0.65F,
                                Style.TextBrush, ProductNameRect);
                        }
                        else
                        {
                            Canvas.DrawTextInBox(Text, ProductNameRect.Height * 0.65F,
                                Style.TextBrush, ProductNameRect);
                        }
                    }
                }
                else
                {
                    // On screen the title sits on a rounded label bar and uses the symbol brush so
                    // it stands out against the bar.
                    Canvas.FillRoundRectangle(Style.GetLabelBrush(ProductNameRect),
                        ProductNameRect, Style.DefaultRoundingAmount);
                    if (String.IsNullOrEmpty(Text) && MyProduct != null)
                    {
                        Canvas.DrawTextInMiddle((MyProduct.Brand+' '+MyProduct.Model.Replace('_',' ')), ProductNameRect.Height * 0.65F,
                            Style.SymbolBrush, ProductNameRect);
                    }
                    else
                    {
                        Canvas.DrawTextInMiddle(Text, ProductNameRect.Height * 0.65F,
                            Style.SymbolBrush, ProductNameRect);
                    }
                }

                // In the wide layout the help sits in the right column, one margin under the title
                // bar. In the narrow layout it goes at the very top, above the title.
                Rectangle HelpRect = new Rectangle(LeftPosX + 2 * (FinalWide / 5) + Style.DefaultMargin, TopPosY + Style.DefaultMargin + Style.DefaultBarHeight, FinalWide - 2 * (FinalWide / 5) - Style.DefaultMargin, Style.DefaultBarHeight);

                if (WidthIsVeryShort)
                {
                    HelpRect = new Rectangle(LeftPosX, TopPosY, FinalWide, this.MyPrintHelp.Size.Height);
                }

                // Screen pages show the touch help and print pages show the print help. This
                // matches what Measure measured.
                if (!MyIsPrint)
                {
                    MyHelp.Render(Canvas, ClipRectangle,
                        HelpRect.Left+HelpRect.Width/2,HelpRect.Top, HelpRect.Width, IsPrinter);
                }
                else
                {
                    MyPrintHelp.Render(Canvas, ClipRectangle,
                        HelpRect.Left + (HelpRect.Width / 2), HelpRect.Top, HelpRect.Width, IsPrinter);
                }

                if (MyProduct != null)
                {
                    Rectangle ProductRect = new Rectangle(LeftPosX,  TopPosY, 2 * (FinalWide / 5), (int)(1.5* (FinalWide / 5)));

                    if (WidthIsVeryShort)
                    {
                        ProductRect = new Rectangle(LeftPosX, ProductNameRect.Bottom,
                            FinalWide, (int)(FinalWide * 0.6));
                    }

                    // The image is looked up in the database's image folder by file name only, so
                    // any directory part of ImageName is dropped. The requested size is the
                    // picture's shorter side minus 20.
                    Bitmap BImage = ImageCache.GetImage(MyProducts.ImageDir + System.IO.Path.GetFileName(MyProduct.ImageName), Math.Min (ProductRect.Width,ProductRect.Height) - 20);
                    if (BImage != null)
                    {
                        // A loaded image sits on a white rounded backing with a 10-pixel inset.
                        // With no image, the area is filled with the menu colour instead.
                        Canvas.FillRoundRectangle(Brushes.White, ProductRect, Style.DefaultRoundingAmount);
                        Canvas.DrawImageInMiddleMax(BImage, ProductRect, 10);
                    }
                    else
                    {
                        Canvas.FillRoundRectangle(Style.MenuBrush, ProductRect, Style.DefaultRoundingAmount);
                    }

                    Brush TheText=Style.SymbolBrush;

                    // The narrow layout fills the price and discount backgrounds with black, so
                    // their text switches to white.
                    if(WidthIsVeryShort)
                    {
                        TheText=Brushes.White;
                    }

                    // A retail price above the selling price counts as a reduction. It gets a
                    // larger square tag showing both prices; otherwise a short tag shows only the
                    // selling price.
                    if (MyProduct.RetailPrice > MyProduct.SellingPrice)
                    {

                        Rectangle PriceRect;
                        if (IsPrinter)
                        {
                            // The tag sits 5 pixels in from the picture's bottom-right corner. For
                            // a 400-wide picture it is 133 pixels square when printing and 100
                            // pixels square on screen.
                            PriceRect = new Rectangle(ProductRect.Right - 5 - (int)(ProductRect.Width / 3.0F), ProductRect.Bottom - 5 - (ProductRect.Width / 3),
                                (int)(ProductRect.Width / 3.0F), ProductRect.Width / 3);
                        }
                        else
                        {
                            PriceRect = new Rectangle(ProductRect.Right - 5 - ProductRect.Width / 4, ProductRect.Bottom - 5 - ProductRect.Width / 4,
                                ProductRect.Width / 4, ProductRect.Width / 4);
                        }

                        Canvas.FillRoundRectangle(Brushes.White, PriceRect, Style.DefaultRoundingAmount * 2);
                        // The outer white rim is 8% of the tag height, and the inner rim is a
                        // quarter of that. For a 100-pixel tag that is 8 pixels, then 2.
                        int BorderWidth = (int)(PriceRect.Height * 0.08);
                        Rectangle PriceBack = new Rectangle(PriceRect.Left + BorderWidth, PriceRect.Top + BorderWidth, PriceRect.Width - BorderWidth - BorderWidth, PriceRect.Height - BorderWidth - BorderWidth);

                        if (WidthIsVeryShort)
                        {
                            Canvas.FillRoundRectangle(Brushes.Black, PriceBack, Style.DefaultRoundingAmount * 2);
                        }
                        else
                        {
                            Canvas.FillRoundRectangle(Style.GetForeBrush(PriceBack), PriceBack, Style.DefaultRoundingAmount * 2);
                        }

                        BorderWidth = BorderWidth / 4;
                        PriceBack = new Rectangle(PriceBack.Left + BorderWidth, PriceBack.Top + BorderWidth, PriceBack.Width - BorderWidth - BorderWidth, PriceBack.Height - BorderWidth - BorderWidth);

                        // The four text bands use 15%, 25%, 22% and 30% of the inner height, with
                        // a 5% gap before the "our price" label. Each text is 80% of its band
                        // height.
                        Rectangle LabelRect1 = new Rectangle(PriceBack.Left, PriceBack.Top, PriceBack.Width, (int)(PriceBack.Height * 0.15));
                        Canvas.DrawTextInMiddle(Language.Get("NormalPrice"), LabelRect1.Height * 0.8F, TheText, LabelRect1);
                        Rectangle LabelRect2 = new Rectangle(PriceBack.Left, LabelRect1.Bottom, PriceBack.Width, (int)(PriceBack.Height * 0.25));
                        // Prices are shown in pounds, formatted by Tools.ToMoney.
                        Canvas.DrawTextInMiddle("£"+Tools.ToMoney(MyProduct.RetailPrice), LabelRect2.Height * 0.8F, TheText, LabelRect2);
                        Rectangle LabelRect3 = new Rectangle(PriceBack.Left, LabelRect2.Bottom + (int)(PriceBack.Height * 0.05), PriceBack.Width, (int)(PriceBack.Height * 0.22));
                        Canvas.DrawTextInMiddle(Language.Get("OurPrice"), LabelRect3.Height * 0.8F, TheText, LabelRect3);
                        Rectangle LabelRect4 = new Rectangle(PriceBack.Left, LabelRect3.Bottom, PriceBack.Width, (int)(PriceBack.Height * 0.3));
                        Canvas.DrawTextInMiddle("£"+Tools.ToMoney(MyProduct.SellingPrice), LabelRect4.Height * 0.8F, TheText, LabelRect4);

                    }
                    else
                    {
                        Rectangle PriceRect;
                        if (IsPrinter)
                        {
                            // The single-price tag is a strip. On a 400-wide picture it is 133 ×
                            // 80 when printing and 100 × 57 on screen.
                            PriceRect = new Rectangle(ProductRect.Right - 5 - (int)(ProductRect.Width / 3.0F), ProductRect.Bottom - 5 - (ProductRect.Width / 5),
                                (int)(ProductRect.Width / 3.0F), ProductRect.Width / 5);
                        }
                        else
                        {
                            PriceRect = new Rectangle(ProductRect.Right - 5 - ProductRect.Width / 4, ProductRect.Bottom - 5 - ProductRect.Width / 7,
                                ProductRect.Width / 4, ProductRect.Width / 7);
                        }

                        Canvas.FillRoundRectangle(Brushes.White, PriceRect, Style.DefaultRoundingAmount * 2);
                        // The rims here are 10% of the height and then half of that. For a
                        // 57-pixel strip, int(5.7) gives 5 and then 2.
                        int BorderWidth = (int)(PriceRect.Height * 0.1);
                        Rectangle PriceBack = new Rectangle(PriceRect.Left + BorderWidth, PriceRect.Top + BorderWidth, PriceRect.Width - BorderWidth - BorderWidth, PriceRect.Height - BorderWidth - BorderWidth);

                        if (WidthIsVeryShort)
                        {
                            Canvas.FillRoundRectangle(Brushes.Black, PriceBack, Style.DefaultRoundingAmount * 2);
                        }
                        else
                        {
                            Canvas.FillRoundRectangle(Style.GetForeBrush(PriceBack), PriceBack, Style.DefaultRoundingAmount * 2);
                        }

                        BorderWidth = BorderWidth / 2;
                        PriceBack = new Rectangle(PriceBack.Left + BorderWidth, PriceBack.Top + BorderWidth, PriceBack.Width - BorderWidth - BorderWidth, PriceBack.Height - BorderWidth - BorderWidth);

                        Canvas.DrawTextInMiddle("£" + Tools.ToMoney(MyProduct.SellingPrice), PriceBack.Height * 0.5F, TheText, PriceBack);
                    }

                    // In the wide layout the button row sits beside the picture, below the help
                    // text.
                    Rectangle DescriptionRect = new Rectangle(ProductRect.Right + Style.DefaultMargin, HelpRect.Top
                        + MyHelp.Size.Height + MyPrintHelp.Size.Height + Style.DefaultMargin + 2, FinalWide - Style.DefaultMargin - ProductRect.Width, ProductRect.Width);
                    if (WidthIsVeryShort)
                    {
                        // The narrow layout puts the buttons under the picture.
                        DescriptionRect = new Rectangle(LeftPosX, ProductRect.Bottom + Style.DefaultMargin / 2, FinalWide, ProductRect.Width);
                    }

                        //Price
                        if (MyProduct.RetailPrice > MyProduct.SellingPrice)
                        {
                            // The discount badge has a shadow drawn 3 pixels down and to the
                            // right, and then the badge shape on top of it.
                            Rectangle DiscountRect;

                            if (IsPrinter)
                            {
                                DiscountRect = new Rectangle(ProductRect.Left + 3, ProductRect.Top + 3,
                                    Style.DefaultBarHeight * 2, Style.DefaultBarHeight * 2);
                            }
                            else
                            {
                                // On screen the badge is anchored to the title bar's top rather
                                // than the picture's. In the narrow layout, where the title sits
                                // above the picture, the badge therefore overlaps the title.
                                DiscountRect = new Rectangle(ProductRect.Left + 3, ProductNameRect.Top + 3,
                                    (int)(Style.DefaultBarHeight * 2.5), (int)(Style.DefaultBarHeight * 2.5));
                            }

                            Rectangle DiscountShadowRect = new Rectangle(DiscountRect.Left + 3, DiscountRect.Top + 3, DiscountRect.Width, DiscountRect.Height);

                            Canvas.FillPath(Art.ShadowBrush, Art.GetSymbols(Symbols.Discount, DiscountShadowRect));

                            if (WidthIsVeryShort)
                            {
                                Canvas.FillPath(Brushes.Black, Art.GetSymbols(Symbols.Discount, DiscountRect));
                            }
                            else
                            {
                                Canvas.FillPath(Style.GetForeBrush(DiscountRect), Art.GetSymbols(Symbols.Discount, DiscountRect));
                            }

                            // The text fills the middle 64% of the badge, inset 18% on each side.
                            // Any ".00" in the reduction text is removed, so whole amounts appear
                            // without pence.
                            Canvas.DrawTextInCenter(Language.Get("Reduction", Tools.ToMoney(MyProduct.RetailPrice - MyProduct.SellingPrice)).Replace(".00", ""),
                                DiscountRect.Height*0.17F, TheText,
                                new Rectangle(DiscountRect.Left + (int)(DiscountRect.Width * 0.18),
                                DiscountRect.Top + (int)(DiscountRect.Height * 0.18),
                                (int)(DiscountRect.Width * 0.64), (int)(DiscountRect.Height * 0.64)));

                        }

                    //Buttons
                    if (!MyIsPrint)
                    {
                        // The button row exists only on screen pages. Its backing strip is 2
                        // pixels larger than the row on every side.
                        Canvas.FillRoundRectangle(Style.MenuBrush, new Rectangle(
                            DescriptionRect.Left - 2, DescriptionRect.Top - 2,
                            DescriptionRect.Width + 4, MyPrint.Size.Height + 4),
                            Style.DefaultRoundingAmount);

                        string WantText = null;
                        int WantSize = 0;

                        // A "ProductWant" phrase is drawn only if the language defines one. Its
                        // width plus a margin pushes both buttons to the right.
                        if (Language.HasWord("ProductWant"))
                        {
                            WantText = Language.Get("ProductWant");
                            Size WSize = TextArt.Measure(WantText, Style.GetFont(Style.DefaultMargin * 1.5F), Canvas, MyPrint.Size.Width * 2);
                            WantSize = WSize.Width + Style.DefaultMargin;
                            TextArt.Draw(WantText, Style.GetFont(Style.DefaultMargin * 1.5F), Style.TextBrush, Canvas, new Point(DescriptionRect.Left + 2, DescriptionRect.Top + (MyPrint.Size.Height - WSize.Height) / 2), WSize.Width, false);
                        }

                        // Buttons are placed by their centre x. Compare follows Print with half a
                        // margin between them.
                        MyPrint.Render(Canvas, ClipRectangle, WantSize + DescriptionRect.Left + MyPrint.Size.Width / 2, DescriptionRect.Top, FinalWide, IsPrinter);
                        MyCompare.Render(Canvas, ClipRectangle, WantSize + DescriptionRect.Left + MyPrint.Size.Width + MyCompare.Size.Width / 2 + Style.DefaultMargin / 2, DescriptionRect.Top, FinalWide, IsPrinter);
                    }

                    // BottomOfThing tracks where the next band starts. It begins under the
                    // picture, moves under the buttons in the narrow screen layout, and moves
                    // under the barcode on a printer.
                    int BottomOfThing=ProductRect.Bottom;
                    if (WidthIsVeryShort && !MyIsPrint)
                    {
                        BottomOfThing = DescriptionRect.Top + MyPrint.Size.Height;
                    }

                    if (IsPrinter)
                    {
                        if (MyBarcode != null)
                        {
                            MyBarcode.Align = AlignTypes.Center;
                            // When printing, the barcode is centred straight under the picture,
                            // before the specification sections.
                            MyBarcode.Render(Canvas, ClipRectangle, Center, ProductRect.Bottom + Style.DefaultMargin/2, FinalWide, IsPrinter);
                            BottomOfThing = ProductRect.Bottom + MyBarcode.Size.Height+Style.DefaultMargin/2;
                        }
                    }

                    //Specification Header
                    Rectangle HeaderRect=new Rectangle(ProductRect.Left, BottomOfThing + Style.DefaultMargin, ProductRect.Width, (int)(Style.DefaultMargin * 2*TextAdjust));
                    if (WidthIsVeryShort)
                    {
                        // The narrow layout pulls the specification header up by half a margin.
                        HeaderRect.Y -= (Style.DefaultMargin / 2);
                    }

                    if (IsPrinter)
                    {
                        if (WidthIsVeryShort)
                        {
                            Canvas.DrawTextInMiddle(Language.Get("ProductSpecifications"), HeaderRect.Height * 0.65F,
                                Style.TextBrush, HeaderRect);
                        }
                        else
                        {
                            Canvas.DrawTextInBox(Language.Get("ProductSpecifications"), HeaderRect.Height*0.65F,
                                Style.TextBrush, HeaderRect);
                        }
                    }
                    else
                    {
                        Canvas.FillRoundRectangle(Style.GetLabelBrush(HeaderRect),
                            HeaderRect, Style.DefaultRoundingAmount * 1.5F);
                        Canvas.DrawTextInMiddle(Language.Get("ProductSpecifications"), HeaderRect.Height * 0.65F,
                            Style.SymbolBrush, HeaderRect);
                    }

                    //Table Rendering
                    if (WidthIsVeryShort)
                    {
                        // The second header is placed below the table: in the narrow layout it is
                        // stacked under the table, using the table's measured height, and in the
                        // wide layout it sits in the right column level with the first header.
                        HeaderRect =  new Rectangle(ProductRect.Left, HeaderRect.Bottom+Style.DefaultMargin+Style.DefaultMargin+MyTable.Size.Height, ProductRect.Width, (int)(Style.DefaultMargin * 2*TextAdjust));
                    }
                    else
                    {
                        HeaderRect = new Rectangle(ProductRect.Right + Style.DefaultMargin, 
                            BottomOfThing + Style.DefaultMargin, 
                            FinalWide - ProductRect.Width - Style.DefaultMargin, (int)(Style.DefaultMargin * 2*TextAdjust));
                    }
                    if (IsPrinter)
                    {
                        if (WidthIsVeryShort)
                        {
                            Canvas.DrawTextInMiddle(Language.Get("AdditionalInformation"), HeaderRect.Height * 0.65F,
                                Style.TextBrush, HeaderRect);
                        }
                        else
                        {
                            Canvas.DrawTextInBox(Language.Get("AdditionalInformation"), HeaderRect.Height * 0.65F,
                                Style.TextBrush, HeaderRect);
                        }
                    }
                    else
                    {
                        Canvas.FillRoundRectangle(Style.GetLabelBrush(HeaderRect),
                            HeaderRect, Style.DefaultRoundingAmount * 1.5F);
                        Canvas.DrawTextInMiddle(Language.Get("AdditionalInformation"), HeaderRect.Height * 0.65F,
                            Style.SymbolBrush, HeaderRect);
                    }

                    if (WidthIsVeryShort)
                    {
                        // The table always goes in the picture's column. The description goes
                        // under the second header in the narrow layout, or in the right column in
                        // the wide one.
                        MyTable.Render(Canvas, ClipRectangle, ProductRect.Left + ProductRect.Width / 2, BottomOfThing + Style.DefaultMargin * 3,
                            ProductRect.Width, IsPrinter);
                        TextArt.Draw(MyProduct.Description, Style.GetFont(TextSize*0.8F),
                            Style.TextBrush, Canvas, new Point(LeftPosX, HeaderRect.Bottom + Style.DefaultMargin / 2),
                            FinalWide, true);
                    }
                    else
                    {
                        TextArt.Draw(MyProduct.Description, Style.GetFont(TextSize*0.8F), Style.TextBrush, Canvas,
                             new Point(ProductRect.Right + Style.DefaultMargin, BottomOfThing + Style.DefaultMargin * 4), FinalWide - ProductRect.Width - Style.DefaultMargin, true);
                        MyTable.Render(Canvas, ClipRectangle, ProductRect.Left + ProductRect.Width / 2, BottomOfThing + (int)(Style.DefaultMargin * 3.5),
                            ProductRect.Width, IsPrinter);
                    }

                    // On screen the barcode comes last. In the wide layout it sits five margins
                    // plus the cached TableHeight below BottomOfThing; in the narrow layout it
                    // sits below the description, using the cached DescHeight.
                    if (!IsPrinter)
                    {
                        BottomOfThing += Style.DefaultMargin * 5 + TableHeight;

                        if (WidthIsVeryShort)
                        {
                            BottomOfThing = HeaderRect.Bottom + Style.DefaultMargin + Style.DefaultMargin + DescHeight;
                        }

                        if (MyBarcode != null)
                        {
                            MyBarcode.Render(Canvas, ClipRectangle, Center, BottomOfThing, FinalWide, IsPrinter);
                            BottomOfThing += MyBarcode.Size.Height;
                        }
                    }
                }
            }
            else
            {
                // With no database the only thing drawn is the warning icon, one margin below the
                // top.
                if (Error != null)
                {
                    Error.Render(Canvas, ClipRectangle, Center, TopPosY + Style.DefaultMargin, FinalWide, IsPrinter);
                }
            }
        }

        /// <summary>
        /// This base font size scales the description (80% of it). Print pages use 0.8 margins and
        /// screen pages use 1.5.
        /// </summary>
        float TextSize
        {
            get
            {
                if (MyIsPrint)
                {
                    return Style.DefaultMargin * 0.8F;
                }
                else
                {

                    return Style.DefaultMargin * 1.5F;
                }
            }
        }

        /// <summary>
        /// Shrinks header heights and the title bar height to 75% on print pages. Screen pages
        /// leave them unchanged.
        /// </summary>
        float TextAdjust
        {
            get
            {
                if (MyIsPrint)
                {
                    return 0.75F;
                }
                else
                {

                    return 1.0F;
                }
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return MyBounds;
            }
        }

        /// <summary>
        /// Print is hit-tested before Compare, and the first match is returned. Taps that land on
        /// neither button return null.
        /// </summary>
        public IMouseElement OnMouseDown(int X, int Y)
        {
            IMouseElement Found = MyPrint.OnMouseDown(X, Y);
            if (Found != null)
            {
                return Found;
            }
            else
            {
                Found = MyCompare.OnMouseDown(X, Y);
                if (Found != null)
                {
                    return Found;
                }
            }
            return null;
        }

        public void OnMouseUp(int X, int Y)
        {
        }
    }
}
