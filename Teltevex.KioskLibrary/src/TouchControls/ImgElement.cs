/*
 * Lays out an image with text placed around it, or the text alone when there is no image. The
 * elements are built either from a bitmap, text and alignment, or from an XML node whose url or
 * src, inner text and attributes are read. Measure works out a zoom factor, the element size and a
 * vertical shift for the text, storing them in Zoom, MySize and Middle. Render draws using only
 * those stored values, so Measure must run before Render, and again whenever the available width
 * changes.
 */
using System;
using System.Drawing;
using System.Xml;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Style = Teltevex.Client.TouchGUI.Style;

namespace Teltevex.KioskLibrary.TouchControls
{
    // CellElement
    class ImgElement : IElement, ITextElement, ICellElement
    {
        private string MyText = null;
        private string MyImageWidth = null;
        private string MyCellWidth = null;
        private Bitmap MyImage = null;
        /// <summary>
        /// Vertical shift in pixels from the top of the image to the text, set in Measure from
        /// VAlign.
        /// </summary>
        private int Middle = 0;
        /// <summary>
        /// Zoom is set in Measure, from 1 again on every call.
        /// </summary>
        private float Zoom = 1f;

        private Size MySize;

        private AlignTypes MyAlign = AlignTypes.Center;
        private VAlignTypes MyVAlign = VAlignTypes.Middle;

        private Brush MyTextBrush = Style.TextBrush;
        private FontSizes MyFontSize = FontSizes.Default;
        private bool MyAllowBreaks = false;
        private bool MyDarkCell= false;

        /// <summary>
        /// This constructor sets only the image, text and alignment; font size, valign, breaks and
        /// widths keep their defaults, and NewPage is not kept.
        /// </summary>
        public ImgElement(PageViewer NewPage, Bitmap NewImage, string NewText, AlignTypes NewAlign)
        {
            MyImage = NewImage;
            MyText = NewText;
            MyAlign = NewAlign;
        }

        public ImgElement(PageViewer NewPage, XmlNode NewNode)
        {
            string MyPath = null;
            // When both url and src are present, url wins. With neither, MyPath stays null and is
            // passed to GetUrl as it is.
            if (NewNode.Attributes["url"] != null) { MyPath = NewNode.Attributes["url"].Value; }
            else if (NewNode.Attributes["src"] != null) { MyPath = NewNode.Attributes["src"].Value; }

            try
            {
                // If loading the image fails, the error is swallowed and MyImage stays null, so the
                // text-only branch is drawn.
                Uri MyFile = NewPage.GetUrl(MyPath);
                if (MyFile != null)
                { MyImage = ImageCache.GetImageFromUrl(MyFile.ToString(), false, false); }
            }
            catch { ; }

            // InnerText joins the text of every child node, and Trim removes the surrounding
            // whitespace.
            MyText = NewNode.InnerText;
            if (MyText != null) 
            { MyText = MyText.Trim(); }

            // Parse Attributes
            if (NewNode.Attributes["align"] != null)
            {
                try { MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true); }
                catch { ; }
            }
            if (NewNode.Attributes["valign"] != null)
            {
                try { MyVAlign = (VAlignTypes)Enum.Parse(typeof(VAlignTypes), NewNode.Attributes["valign"].Value, true); }
                catch { ; }
            }
            if (NewNode.Attributes["fontsize"] != null)
            {
                try { MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true); }
                catch { ; }
            }
            if (NewNode.Attributes["allowbreaks"] != null)
            {
                string x = NewNode.Attributes["allowbreaks"].Value.ToLower();
                // Only "yes", "true" or "1", in any case, turn breaks on; every other value sets
                // false.
                MyAllowBreaks = x == "yes" || x == "true" || x == "1";
            }
            if (NewNode.Attributes["cellwidth"] != null)
            {
                MyCellWidth = NewNode.Attributes["cellwidth"].Value;
            }
            if (NewNode.Attributes["imagewidth"] != null)
            {
                // Kept as a raw string and read in Measure: a "px" suffix means pixels, a "%"
                // suffix means a share of the available width, and a bare number means pixels.
                MyImageWidth = NewNode.Attributes["imagewidth"].Value;
            }
        }

        public bool DarkCell
        {
            get { return MyDarkCell; }
            set { MyDarkCell = value; }
        }

        public string CellWidth
        {
            get { return MyCellWidth; }
            set { MyCellWidth = value; }
        }

        public bool AllowBreaks
        {
            get { return MyAllowBreaks; }
            set { MyAllowBreaks = value; }
        }

        public FontSizes FontSize
        {
            get { return MyFontSize; }
            set { MyFontSize = value; }
        }

        public Brush TextBrush
        {
            get { return MyTextBrush; }
            set { MyTextBrush = value; }
        }

        public AlignTypes Align
        { get { return MyAlign; } }

        public VAlignTypes VAlign
        {
            get { return MyVAlign; }
            set { MyVAlign = value; }
        }

        private int Offset(int FinalWide)
        {
            switch (MyAlign)
            {
                case AlignTypes.Center:
                    return (FinalWide - MySize.Width) / 2;
                case AlignTypes.Right:
                    return FinalWide - MySize.Width;
            }
            return 0; // AlignTypes.Left;
        }

        public Size Size
        { get { return MySize; } }

        public void Dispose()
        {
        }

        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
        {
            int PosX = Center - (FinalWide / 2) + Offset(FinalWide);

            if (MyImage != null)
            {
                // The image is drawn at the size Measure scaled it to, starting from the aligned
                // left edge.
                Canvas.DrawImage(MyImage, PosX, PosY, (int)(Zoom * MyImage.Width), (int)(Zoom * MyImage.Height));

                if (!String.IsNullOrEmpty(MyText))
                {
                    Font WantedFont = TextArt.GetFont(this.FontSize);
                    // The box given here is the scaled image plus a quarter margin in each
                    // direction. It is the same box Measure used, so the text wraps the same way
                    // it was measured.
                    TextArt.DrawAroundBox(MyText, WantedFont, this.TextBrush, Canvas, new Point(PosX, PosY + Middle), new Size((int)(MyImage.Width * Zoom) + (Style.DefaultMargin / 4), (int)(MyImage.Height * Zoom) + (Style.DefaultMargin / 4)), Size.Width, this.AllowBreaks);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(MyText))
                {
                    Font WantedFont = TextArt.GetFont(this.FontSize);
                    TextArt.Draw(MyText, WantedFont, this.TextBrush, Canvas, new Point(PosX, PosY), Size.Width, false);
                }
            }
        }

        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            int MaxColWidth = Wide;
            // With text present, the image is capped at 35% of the width to leave room for the
            // text. Example: Wide 600 gives a cap of 210. An imagewidth attribute replaces this
            // cap.
            if (!String.IsNullOrEmpty(MyText)) { MaxColWidth = (int)(Wide * 0.35f); }
            if (!String.IsNullOrEmpty(MyImageWidth))
            {
                if (MyImageWidth.EndsWith("px"))
                { MaxColWidth = Tools.ToInt(MyImageWidth.Substring(0, MyImageWidth.Length - 2)); }
                else if (MyImageWidth.EndsWith("%"))
                {
                     // Example: "50%" with Wide 600 gives 600 * (50 / 100) = 300.
                     MaxColWidth = (int)Math.Round((double)Wide * ((double)Tools.ToInt(MyImageWidth.Substring(0, MyImageWidth.Length - 1)) / 100));
                }
                else
                {
                    MaxColWidth = Tools.ToInt(MyImageWidth);
                }
            }

            if (MyImage != null)
            {
                // Zoom is reset on every call so that a wider layout can restore a larger scale.
                // It is either 1 or below 1, so the image is shrunk but never enlarged.
                Zoom = 1f;
                if (MyImage.Width > MaxColWidth)
                {
                    // Example: an image 420 by 300 with a cap of 210 gives Zoom 0.5, so it is
                    // drawn 210 by 150.
                    Zoom = (float)MaxColWidth / MyImage.Width;
                }
                MySize = new Size((int)(MyImage.Width * Zoom), (int)(MyImage.Height * Zoom));

                if (!String.IsNullOrEmpty(MyText))
                {
                    Font WantedFont = TextArt.GetFont(this.FontSize);

                    Size TextSize = TextArt.MeasureAroundBox(MyText, WantedFont, Canvas, new Size((int)(MyImage.Width * Zoom) + (Style.DefaultMargin / 4), (int)(MyImage.Height * Zoom) + (Style.DefaultMargin / 4)), Wide, this.AllowBreaks);
                    // Middle is set only when the text is shorter than the image; otherwise it is 0.
                    Middle = 0;
                    if (TextSize.Height < MyImage.Height * Zoom)
                    {
                        // Example: a scaled image 150 high and text 90 high give Middle 30 for
                        // Middle and 60 for Bottom; any other VAlign leaves it at 0.
                        if (this.VAlign == VAlignTypes.Middle) { Middle = (int)((MyImage.Height * Zoom) - TextSize.Height) / 2; }
                        else if (this.VAlign == VAlignTypes.Bottom) { Middle = (int)((MyImage.Height * Zoom) - TextSize.Height); }
                    }
                    // The width comes from the around-box text measurement alone. The height is
                    // the larger of the scaled image height and the text height.
                    MySize.Width = TextSize.Width;
                    MySize.Height = Math.Max(MySize.Height, TextSize.Height);
                }
            }
            else
            {
                // With no image and no text the size is 0 by 0.
                MySize = new Size(0, 0);
                if (!String.IsNullOrEmpty(MyText))
                {
                    MySize = TextArt.Measure(MyText, TextArt.GetFont(this.FontSize), Canvas, Wide);
                }
            }
            return MySize;
        }
    }
}
