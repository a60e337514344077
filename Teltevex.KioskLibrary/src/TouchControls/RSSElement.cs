/*
 * Builds a news block for a touch page from an RSS document. The constructor resolves the feed
 * address against the page and refreshes a disk cache copy when that copy is missing or over 30
 * minutes old. It then parses a limited number of items, sorts them newest first and turns each
 * into title, date, image-with-description and break elements. Measure stacks those elements below
 * a header band and records each one's height in Rows; Render draws the header (icon, source line,
 * feed title) and replays those heights, so Measure must run before Render. Any load failure
 * leaves only a warning icon, which both methods use instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;

using Teltevex.Client;
using Teltevex.Client.User;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
    class RSSElement : IElement
    {
        /// <summary>
        /// Set by Measure and read by Render and Offset; it stays empty until the first Measure.
        /// </summary>
        private Size MySize;

        /// <summary>
        /// Holds NewsStory objects, sorted newest first by the time the constructor finishes.
        /// </summary>
        private ArrayList Stories = new ArrayList();

        private String Title = null;
        private AlignTypes MyAlign = AlignTypes.Left;

        private int MaxStories = 20;

        private String MyFeed = null;
        private String Domain = null;

        /// <summary>
        /// Non-null only after a load failure; Measure and Render then show just this icon.
        /// </summary>
        IconElement Error = null;

        /// <summary>
        /// Holds four elements per story, in display order: title, date, image with description,
        /// break.
        /// </summary>
        private ArrayList Elements = new ArrayList();
        /// <summary>
        /// Holds heights from the last Measure, one boxed int for each entry in Elements at the
        /// same index.
        /// </summary>
        private ArrayList Rows = new ArrayList();

        private FontSizes MyFontSize = FontSizes.Default;

        /// <summary>
        /// Shared by every instance and loaded once from the embedded "RSS.png" resource found
        /// beside IconElement.
        /// </summary>
        static private Bitmap MyRSS = null;

        TitleElement MyTitleElement = null;

        public RSSElement(PageViewer NewPage, XmlNode NewNode)
        {
            // Pumps pending window messages before the download and parsing below, which run on
            // this thread.
            System.Windows.Forms.Application.DoEvents();
            if (MyRSS == null)
            {
                MyRSS = new Bitmap(typeof(IconElement), "RSS.png");
            }

            if (NewNode.Attributes["maxstories"] != null)
            {
                // Clamped to 1..1000; e.g. "0" becomes 1 and "5000" becomes 1000.
                MaxStories = Tools.ToInt(NewNode.Attributes["maxstories"].Value);
                if (MaxStories < 1) MaxStories = 1 ;
                if (MaxStories > 1000) MaxStories = 1000;
            }
            if (NewNode.Attributes["align"] != null)
            {
                try
                {
                    // The parse ignores case; an unknown value is swallowed and Left is kept.
                    MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
                }
                catch
                {
                }
            }

            if (NewNode.Attributes["fontsize"] != null)
            {
                try
                {
                    // An unknown value is swallowed and Default is kept.
                    MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
                }
                catch
                {
                }
            }

            string Address = null;
            if (NewNode.Attributes["url"] != null)
            {
                Address = NewNode.Attributes["url"].Value;
                try
                {
                    // A relative url value resolves against the page's own address.
                    System.Uri U = new System.Uri(NewPage.Url, Address);
                    MyFeed = U.ToString();
                    // Domain stays null for file and loopback feeds; it is shown as the source in
                    // Render and becomes part of the cache file name.
                    if (!U.IsFile && !U.IsLoopback)
                    {
                        Domain = U.Host;
                    }

                    Stories.Clear();

                    if (!System.IO.Directory.Exists(AppSettings.ContentFolder + "FeedCache"))
                    {
                        System.IO.Directory.CreateDirectory(AppSettings.ContentFolder + "FeedCache");
                    }

                    // The name joins the host with the last path segment of the feed address,
                    // minus question marks; e.g. "news.rss?x=1" on host H gives
                    // NewsFeed_H_news.rssx=1.xml.
                    string FileName = AppSettings.ContentFolder + "FeedCache\\NewsFeed_" + Domain + "_" + System.IO.Path.GetFileName(MyFeed).Replace("?", "") + ".xml"; ;
                    bool Obsolete = false;
                    if (!System.IO.File.Exists(FileName))
                    {
                        Obsolete = true;
                    }
                    else
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(FileName);
                        // The cached copy counts as stale once its last write time is more than 30
                        // minutes old.
                        if ((DateTime.Now - fi.LastWriteTime).TotalMinutes > 30)
                        {
                            Obsolete = true;
                        }
                    }

                    XmlDocument Doc = new XmlDocument();
                    // With no resolver the parser does not fetch external DTDs or entities that
                    // the feed names.
                    Doc.XmlResolver = null;
                    if (Obsolete)
                    {
                        try
                        {
                            string NewsFile = Tools.DownloadText(MyFeed, true);
                            // Parsing before saving means text that is not well-formed XML never
                            // replaces the cached copy.
                            Doc.LoadXml(NewsFile);
                            Tools.Save(FileName, NewsFile);
                        }
                        catch (Exception Err)
                        {
                            // After a failed refresh, an older cached file is still loaded below;
                            // the warning icon appears only when no cache file exists.
                            Errors.AddError("Download RSS Feed", Err.Message, true);

                            if (!System.IO.File.Exists(FileName))
                            {
                                Error = new IconElement(NewPage, Language.Get("RSSInvalid"), "Warning");
                            }
                        }
                    }

                    // Parsing always reads the cache file, so fresh downloads and stale fallbacks
                    // take the same path.
                    if (System.IO.File.Exists(FileName))
                    {
                        Doc.Load(FileName);

                        XmlNodeList List = Doc.GetElementsByTagName("item");

                        NewsStory NS;
                        // i indexes the item list, so an item that NewsStory rejects is skipped
                        // but still uses one of the MaxStories places.
                        for (int i = 0; i < List.Count && i < MaxStories; i++)
                        {
                            try
                            {
                                NS = new NewsStory(List[i]);
                                Stories.Add(NS);
                                System.Windows.Forms.Application.DoEvents();
                            }
                            catch
                            {
                            }
                        }

                        NewsStory t1;
                        NewsStory t2;

                        //Order by date
                        bool Change = false;
                        // Bubble sort by PubDate, newest first; passes repeat until one makes no
                        // swap, and equal dates keep their feed order.
                        do
                        {
                            Change = false;
                            for (int i = 0; i < Stories.Count - 1; i++)
                            {
                                t1 = (NewsStory)Stories[i];
                                t2 = (NewsStory)Stories[i + 1];
                                if (t1.PubDate < t2.PubDate)
                                {
                                    Stories[i] = t2;
                                    Stories[i + 1] = t1;
                                    Change = true;
                                }
                            }
                        } while (Change);


                        //Create elements out of news stories
                        IElement NewElement;
                        for (int i = 0; i < Stories.Count; i++)
                        {
                            NS = (NewsStory)Stories[i];

                            NewElement = new TextElement(NewPage, NS.Title, this.Align);
                            Elements.Add(NewElement);

                            // The date line uses a smaller font and the style text color at alpha
                            // 175; Dispose frees this brush.
                            NewElement = new RSSDateElement(NewPage, NS.PubDate, this.Align);
                            ((ITextElement)NewElement).FontSize = TextArt.GetSmallerFont(this.FontSize);
                            ((ITextElement)NewElement).TextBrush = new SolidBrush(Color.FromArgb(175, Style.TextColor));
                            Elements.Add(NewElement);

                            // Shows the story image with its description beside it, top-aligned,
                            // in the smaller font.
                            NewElement = new ImgElement(NewPage, NS.Image, NS.Description, this.Align);
                            ((ImgElement)NewElement).AllowBreaks = true;
                            ((ImgElement)NewElement).VAlign = VAlignTypes.Top;

                            ((ITextElement)NewElement).FontSize = TextArt.GetSmallerFont(this.FontSize);

                            Elements.Add(NewElement);

                            Elements.Add(new BreakElement(NewPage));
                        }

                        //Get Title
                        List = Doc.GetElementsByTagName("title");
                        // Takes the first title element in document order, whatever element
                        // contains it.
                        if (List.Count > 0)
                        {
                            Title = List[0].InnerText;
                            MyTitleElement = new TitleElement(NewPage, Title);
                            MyTitleElement.FontSize = this.FontSize;
                        }
                    }
                }
                catch (Exception E)
                {
                    // Any other failure, such as an address Uri rejects or a malformed cache file,
                    // logs the address and shows the warning icon.
                    Errors.AddError("Load RSS", "The RSS feed '" + Address + "' could not be loaded.\r\n" + E.Message, false);
                    Error = new IconElement(NewPage, Language.Get("RSSInvalid"), "Warning");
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
                MyFontSize = value;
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
        /// Gives the left shift within FinalWide: 0 for left, half the spare width for center, all
        /// of it for right; e.g. FinalWide 800 and width 600 give 100 centered, 200 right.
        /// </summary>
        private int Offset(int FinalWide)
        {
            switch (MyAlign)
            {
                case AlignTypes.Center:
                    return (FinalWide - MySize.Width) / 2;
                case AlignTypes.Right:
                    return FinalWide - MySize.Width;
            }
            return 0;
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
            for (int i = 0; i < Elements.Count; i++)
            {
                // Date brushes were created by this class, so each is disposed here before its
                // element.
                if (Elements[i] is RSSDateElement) { ((ITextElement)Elements[i]).TextBrush.Dispose(); }
                ((IElement)Elements[i]).Dispose();
            }
        }

        /// <summary>
        /// Draws the header band of height HeaderHeight = 5 margins, followed by the story elements. A load
        /// error draws only the warning icon.
        /// </summary>
        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
        {
            if (Error != null)
            {
                // Drawn one margin down, inside the two extra margins Measure adds to the icon
                // height.
                Error.Render(Canvas, ClipRectangle, Center, PosY + Style.DefaultMargin, FinalWide, IsPrinter);
            }
            else
            {
                IElement Element;

                int HeaderHeight = Style.DefaultMargin * 5;

                // The header is drawn only when its band reaches below the top of the clip.
                if (PosY + HeaderHeight > ClipRectangle.Top)
                {
                    //Rss Icon
                    float Scale = 1;
                    // An icon wider than the band is scaled so its width equals the band height;
                    // e.g. a 50-pixel band and a 64-wide icon give scale 0.78125, drawn 50 wide.
                    if (MyRSS.Width > HeaderHeight)
                    {
                        Scale = (float)HeaderHeight / MyRSS.Width;
                    }
                    int X = Center - FinalWide / 2 + Offset(FinalWide);
                    Canvas.DrawImage(MyRSS, X, PosY, (int)(MyRSS.Width * Scale), (int)(MyRSS.Height * Scale));

                    // From Source
                    FontSizes SourceFontSize = TextArt.GetSmallerFont(TextArt.GetSmallerFont(FontSize));
                    Font SourceFont = TextArt.GetFont(SourceFontSize);
                    string Text = Language.Get("RSSFrom", Domain);
                    SizeF S = Canvas.MeasureString(Text, SourceFont, FinalWide, Art.SFormat);
                    // Right-aligned to the measured width from X and centered vertically in the
                    // band.
                    Canvas.DrawString(Text, SourceFont, Style.TextBrush, X + Size.Width - (int)S.Width, PosY + (int)((HeaderHeight - S.Height) / 2), Art.SFormat);

                    if (MyTitleElement != null)
                    {
                        // A title shorter than the band is centered in it, and a taller one starts
                        // at the band top; both use half the width, as Measure does.
                        if (MyTitleElement.Size.Height < HeaderHeight)
                        {
                            MyTitleElement.Render(Canvas, ClipRectangle, Center, PosY + (HeaderHeight - MyTitleElement.Size.Height) / 2, FinalWide / 2, IsPrinter);
                        }
                        else
                        {
                            MyTitleElement.Render(Canvas, ClipRectangle, Center, PosY, FinalWide / 2, IsPrinter);
                        }
                    }
                }
                // A taller title pushes the stories down by the difference, matching the start
                // height Measure uses.
                if (MyTitleElement != null && MyTitleElement.Size.Height > HeaderHeight)
                {
                    PosY += MyTitleElement.Size.Height - HeaderHeight;
                }
                PosY += HeaderHeight;

                for (int i = 0; i < Elements.Count; i++)
                {
                    Element = (IElement)Elements[i];
                    // Elements wholly outside the clip are skipped, but PosY still advances by
                    // their stored height.
                    if (!(PosY >= ClipRectangle.Bottom || PosY + (int)Rows[i] <= ClipRectangle.Top))
                    {
                        Element.Render(Canvas, ClipRectangle, Center, PosY, FinalWide, IsPrinter);
                    }
                    PosY += (int)Rows[i];
                }
            }
        }

        /// <summary>
        /// The header height is at least 5 margins, or the title's height when that is larger, and
        /// the story heights are stacked below it. Rows gets one entry per element on every call.
        /// </summary>
        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            if (Error != null)
            {
                MySize = Error.Measure(Canvas, Wide, High, IsPrinter);
                // The two extra margins hold the one-margin offset Render uses.
                MySize = new Size(MySize.Width, MySize.Height + Style.DefaultMargin * 2);
            }
            else
            {
                // Starts at the header band height; a taller title replaces it below.
                int PosY = Style.DefaultMargin * 5;
                int MaxWide = 0;
                Rows.Clear();

                IElement Element;
                if (MyTitleElement != null)
                {
                    Size Sz = MyTitleElement.Measure(Canvas, Wide / 2, High, IsPrinter);
                    if (Sz.Height > PosY)
                    {
                        PosY = Sz.Height;
                    }
                }

                Size S;
                for (int i = 0; i < Elements.Count; i++)
                {
                    Element = (IElement)Elements[i];

                    // Elements still at the default font size take this element's size, and keep
                    // it for later measures.
                    if (Element is ITextElement && ((ITextElement)Element).FontSize == FontSizes.Default)
                    {
                        ((ITextElement)Element).FontSize = this.FontSize;
                    }

                    S = Element.Measure(Canvas, Wide, High, IsPrinter);
                    PosY += S.Height;
                    Rows.Add(S.Height);
                    if (S.Width > MaxWide)
                    {
                        MaxWide = S.Width;
                    }
                }

                // Width is the widest story element; the header and title do not widen it.
                MySize = new Size(MaxWide, PosY);
            }
            return MySize;
        }
    }
}
