/*
 * Lays out child elements in a grid with a fixed column count, filling rows left to right. Measure
 * derives column widths from the first row's cells (percent, px or plain numbers, scaled down if
 * they overflow, the rest split evenly). It measures each child inside its column less padding and
 * records each row's total width in Rows and its height in Heights. Render walks the children in
 * the same order, painting each cell's striped background, border and at most one rounded corner
 * before drawing the child centered in its cell; it needs ColWidths, Rows and Heights from a prior
 * Measure. A mouse press goes to the first child under the point that accepts it, and the release
 * goes to that same child.
 */
using System;
using System.Collections;
using System.Xml;
using System.Drawing;

using Teltevex.Client;
using Teltevex.Client.User;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
    class TableElement : IElement, IMouseElement
    {
        private PageViewer OwnerPage;

        /// <summary>
        /// Pen widths scale with DefaultMargin; the print pens are thinner and drawn in lighter
        /// tones.
        /// </summary>
        static public Pen BorderPen = new Pen(Color.Black, Style.DefaultMargin * 0.2f);
        static public Pen LightBorderPen = new Pen(Color.FromArgb(50, 0, 0, 0), Style.DefaultMargin * 0.1f);
        static public Pen DarkBorderPen = new Pen(Color.FromArgb(150, 0, 0, 0), Style.DefaultMargin * 0.15f);
        static public Pen BorderPrintPen = new Pen(Color.Black, Style.DefaultMargin * 0.12f);
        static public Pen LightBorderPrintPen = new Pen(Color.FromArgb(220, 220, 220), Style.DefaultMargin * 0.07f);
        static public Pen DarkBorderPrintPen = new Pen(Color.FromArgb(190, 190, 190), Style.DefaultMargin * 0.09f);

        /// <summary>
        /// Holds children in row-major order: index i sits in column i % columns of row i /
        /// columns.
        /// </summary>
        private ArrayList Elements = new ArrayList();
        private int MyColumns = 4;
        /// <summary>
        /// Filled by Measure with one pixel width per column index.
        /// </summary>
        private int[] ColWidths;
        private Size MySize;
        private int MyWide = 0;

        /// <summary>
        /// Pixel padding added twice to each row height and taken from both sides of each cell's
        /// content width.
        /// </summary>
        private int MyPadding = 0;

        private bool MyRoundTopLeft = false;
        private bool MyRoundTopRight = false;
        private bool MyRoundBottomLeft = false;
        private bool MyRoundBottomRight = false;

        /// <summary>
        /// Holds the summed column width of each row from the last Measure, including a partial
        /// last row; Render centers each row on it.
        /// </summary>
        private ArrayList Rows = new ArrayList();

        /// <summary>
        /// Holds each row's height from the last Measure: the tallest cell plus two paddings.
        /// </summary>
        private ArrayList Heights = new ArrayList();

        private AlignTypes MyAlign = AlignTypes.Center;
        private FontSizes MyFontSize = FontSizes.Default;
        private Borders MyBorder = Borders.Solid;

        /// <summary>
        /// Holds the child that accepted the last OnMouseDown, so it receives the matching
        /// OnMouseUp.
        /// </summary>
        private IMouseElement CurrentMouseElement = null;

        /// <summary>
        /// Creates an empty table with the field defaults (4 columns, centered, solid border, zero
        /// padding), to be filled through AddElement.
        /// </summary>
        public TableElement(PageViewer NewPage)
        {
            OwnerPage = NewPage;
        }

        public TableElement(PageViewer NewPage, XmlNode NewNode, bool IsPrint)
        {
            OwnerPage = NewPage;

            if (NewNode.Attributes["columns"] != null)
            {
                MyColumns = Tools.ToInt(NewNode.Attributes["columns"].Value);
            }
            // Children come from the node through the page's print loader or screen loader, chosen
            // by IsPrint.
            if (IsPrint)
            {
                PageViewer.LoadPrintElements(NewNode, Elements, NewPage, false);
            }
            else
            {
                PageViewer.LoadElements(NewNode, Elements, NewPage, false);
            }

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

            if (NewNode.Attributes["border"] != null)
            {
                try
                {
                    MyBorder = (Borders)Enum.Parse(typeof(Borders), NewNode.Attributes["border"].Value, true);
                }
                catch
                {
                }
            }

            if (NewNode.Attributes["fontsize"] != null)
            {
                try
                {
                    MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
                }
                catch
                {
                }
            }

            if (NewNode.Attributes["padding"] != null)
            {
                // Padding is given in tenths of DefaultMargin; e.g. with a margin of 20, "5" (also
                // the default) gives 10 pixels.
                MyPadding = (int)(Tools.ToInt(NewNode.Attributes["padding"].Value) * Teltevex.Client.TouchGUI.Style.DefaultMargin * 0.1);
            }
            else
            {
                MyPadding = (int)(5 * Teltevex.Client.TouchGUI.Style.DefaultMargin * 0.1);
            }

        }

        /// <summary>
        /// Appends the element as the next cell in row-major order.
        /// </summary>
        public void AddElement(IElement NewElement)
        {
            Elements.Add(NewElement);
        }

        /// <summary>
        /// The four Round flags say which table corners are rounded; Render picks the cells they
        /// apply to.
        /// </summary>
        public bool RoundTopLeft
        {
            get
            {
                return MyRoundTopLeft;
            }
            set
            {
                MyRoundTopLeft = value;
            }
        }

        public bool RoundTopRight
        {
            get
            {
                return MyRoundTopRight;
            }
            set
            {
                MyRoundTopRight = value;
            }
        }

        public bool RoundBottomLeft
        {
            get
            {
                return MyRoundBottomLeft;
            }
            set
            {
                MyRoundBottomLeft = value;
            }
        }

        public bool RoundBottomRight
        {
            get
            {
                return MyRoundBottomRight;
            }
            set
            {
                MyRoundBottomRight = value;
            }
        }

        /// <summary>
        /// ColWidths is sized from this in Measure, so a new value takes effect only after the next
        /// Measure.
        /// </summary>
        public int Columns
        {
            get
            {
                return MyColumns;
            }
            set
            {
                MyColumns = value;
            }
        }

        public Borders Border
        {
            get
            {
                return MyBorder;
            }
            set
            {
                MyBorder = value;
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

        public int Padding
        {
            get
            {
                return MyPadding;
            }
            set
            {
                MyPadding = value;
            }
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
            return 0;
        }

        public Size Size
        {
            get
            {
                return MySize;
            }
        }

        private Rectangle MyBounds = new Rectangle();

        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int Wide, bool IsPrinter)
        {
            // Placed by Center and the measured size on every Render, and exposed as Bounds for
            // hit testing.
            MyBounds = new Rectangle(Center - MySize.Width / 2, PosY, MySize.Width, MySize.Height);

            IElement El = null;
            int Col = 0;
            int RowIdx = 0;
            int RowHeight = 0;
            int PosX = 0;

            int RowWide = 0;
            int RowLeft = 0;

            Rectangle Box;

            Color MenuColor = Style.MenuColor;
            Color MenuColor2 = Style.MenuColor;
            // Raises the menu alpha halfway toward opaque; e.g. opacity 100 becomes 100 + 155 / 2
            // = 177.
            MenuColor = Color.FromArgb(Style.MenuOpacity + (255 - Style.MenuOpacity) / 2, MenuColor.R, MenuColor.G, MenuColor.B);

            // Very light colors (all channels over 200) are darkened by 30 and very dark ones (all
            // under 50) lightened by 30, and MenuColor2 moves a further 20 the same way; otherwise
            // MenuColor2 keeps the menu color at its own alpha.
            if (MenuColor.R > 200 && MenuColor.B > 200 && MenuColor.G > 200)
            {
                MenuColor = Art.Adjust(MenuColor, -30);
                MenuColor2 = Art.Adjust(MenuColor, -20);
            }
            else if (MenuColor.R < 50 && MenuColor.B < 50 && MenuColor.G < 50)
            {
                MenuColor = Art.Adjust(MenuColor, 30);
                MenuColor2 = Art.Adjust(MenuColor, 20);
            }

            // These three brushes are created on every call and disposed at its end.
            Brush P = new SolidBrush(MenuColor);
            Brush P2 = new SolidBrush(MenuColor2);
            Brush Print = new SolidBrush(Color.FromArgb(210, 210, 210));

            CornerType CT;
            // Only one rounded corner is chosen per cell, in the order top-left, top-right,
            // bottom-right, bottom-left. A one-column table gets only its top-left corner rounded.
            // Bottom-left is the first cell of the last row, full or not.
            for (int i = 0; i < Elements.Count; i++)
            {
                CT = CornerType.None;
                if (i == 0 && RoundTopLeft) CT = CornerType.TopLeft;
                else if (i == Columns - 1 && RoundTopRight) CT = CornerType.TopRight;
                else if (i == Elements.Count - 1 && RoundBottomRight) CT = CornerType.BottomRight;
                else if (i == (Elements.Count - 1) / Columns * Columns && RoundBottomLeft) CT = CornerType.BottomLeft;

                // Rows and Heights are indexed by RowIdx, so a Measure must have filled them for
                // the current children.
                RowWide = (int)Rows[RowIdx];

                // Each row is centered on Center by its own width, so a short last row sits
                // centered below the full rows.
                RowLeft = Center - RowWide / 2;

                El = (IElement)Elements[i];
                // The box spans the column's width and the full row height that Measure stored.
                Box = new Rectangle(RowLeft + PosX, PosY, ColWidths[Col], (int)Heights[RowIdx]);

                // Cells wholly outside the clip are not drawn, but positions still advance below.
                if (!(Box.Bottom <= ClipRectangle.Top || Box.Top >= ClipRectangle.Bottom))
                {
                    if (!IsPrinter)
                    {
                        if (El is ICellElement && ((ICellElement)El).DarkCell)
                        {
                            // Shading alternates by row index: dark cells use P and P2, other
                            // cells use the menu brush and P.
                            if ((i / MyColumns) % 2 == 0)
                            {
                                FillRectangle(Canvas, P, Box, CT);
                            }
                            else
                            {
                                FillRectangle(Canvas, P2, Box, CT);
                            }
                        }
                        else
                        {
                            if ((i / MyColumns) % 2 == 0)
                            {
                                FillRectangle(Canvas, Teltevex.Client.TouchGUI.Style.MenuBrush, Box, CT);
                            }
                            else
                            {
                                FillRectangle(Canvas, P, Box, CT);
                            }
                        }

                        // On screen, a Border other than Solid, Light or Dark draws no outline.
                        if (Border == Borders.Solid)
                        {
                            DrawRectangle(Canvas, BorderPen, Box, CT);
                        }
                        else if (Border == Borders.Light)
                        {
                            DrawRectangle(Canvas, LightBorderPen, Box, CT);
                        }
                        else if (Border == Borders.Dark)
                        {
                            DrawRectangle(Canvas, DarkBorderPen, Box, CT);
                        }
                    }
                    else
                    {
                        // In print, only dark cells get the light grey fill, and any border except
                        // None uses BorderPrintPen.
                        if (El is ICellElement && ((ICellElement)El).DarkCell)
                        {
                            FillRectangle(Canvas, Print, Box, CT);
                        }
                        if (Border != Borders.None)
                        {
                            DrawRectangle(Canvas, BorderPrintPen, Box, CT);
                        }
                    }


                    if (!(PosY >= ClipRectangle.Bottom || PosY + El.Size.Height <= ClipRectangle.Top))
                    {
                        // The child is centered in its column, offset 2 pixels right, and
                        // vertically in the row, and is given the column width less both paddings.
                        El.Render(Canvas, ClipRectangle, RowLeft + 2 + PosX + ColWidths[Col] / 2, PosY + ((int)Heights[RowIdx] - El.Size.Height) / 2, ColWidths[Col] - Padding - Padding, IsPrinter);
                    }

                }

                PosX += ColWidths[Col];
                // RowHeight tracks the tallest child in the current row so the next row starts
                // below it.
                if (El.Size.Height > RowHeight)
                {
                    RowHeight = El.Size.Height;
                }

                Col++;
                if (Col >= MyColumns)
                {
                    Col = 0;
                    RowIdx++;
                    // Advances by the tallest child plus two paddings, the value Measure stored in
                    // Heights for a full row.
                    PosY += RowHeight + Padding + Padding;

                    PosX = 0;
                    RowHeight = 0;
                }
            }
            P.Dispose();
            P2.Dispose();
            Print.Dispose();
        }

        private void FillRectangle(Graphics Canvas, Brush P, Rectangle Box, CornerType CT)
        {
            // Boxes with no width or height draw nothing.
            if (!(Box.Width <= 0 || Box.Height <= 0))
            {
                int tl = 0;
                int tr = 0;
                int bl = 0;
                int br = 0;

                // Corner size is twice Style.Corner, capped at the shorter box side, and is used
                // as the arc diameter; e.g. Corner 6 gives 12, but only 8 on a box 8 pixels high.
                int r = Teltevex.Client.TouchGUI.Style.Corner * 2;
                int r2 = Math.Min(Box.Width, Box.Height);
                if (r > r2) r = r2;

                switch (CT)
                {
                    case CornerType.BottomLeft:
                        bl = r;
                        break;
                    case CornerType.BottomRight:
                        br = r;
                        break;
                    case CornerType.TopLeft:
                        tl = r;
                        break;
                    case CornerType.TopRight:
                        tr = r;
                        break;
                }

                // The path runs clockwise from the top-left, with each side shortened by the arcs
                // at its ends.
                System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath();
                if (tl > 0)
                {
                    Path.AddArc(Box.Left, Box.Top, tl, tl, 180, 90);
                }
                Path.AddLine(Box.Left + tl, Box.Top, Box.Right - tr, Box.Top);
                if (tr > 0)
                {
                    Path.AddArc(Box.Right - tr, Box.Top, tr, tr, 270, 90);
                }
                Path.AddLine(Box.Right, Box.Top + tr, Box.Right, Box.Bottom - br);
                if (br > 0)
                {
                    Path.AddArc(Box.Right - br, Box.Bottom - br, br, br, 0, 90);
                }
                Path.AddLine(Box.Right - br, Box.Bottom, Box.Left + bl, Box.Bottom);
                if (bl > 0)
                {
                    Path.AddArc(Box.Left, Box.Bottom - bl, bl, bl, 90, 90);
                }
                Path.AddLine(Box.Left, Box.Bottom - bl, Box.Left, Box.Top + tl);
                Path.CloseFigure();

                Canvas.FillPath(P, Path);
                Path.Dispose();
            }

        }

        /// <summary>
        /// Builds the same rounded path as FillRectangle but strokes it with the pen.
        /// </summary>
        private void DrawRectangle(Graphics Canvas, Pen P, Rectangle Box, CornerType CT)
        {
            if (!(Box.Width <= 0 || Box.Height <= 0))
            {
                int tl = 0;
                int tr = 0;
                int bl = 0;
                int br = 0;

                int r = Teltevex.Client.TouchGUI.Style.Corner * 2;
                int r2 = Math.Min(Box.Width, Box.Height);
                if (r > r2) r = r2;

                switch (CT)
                {
                    case CornerType.BottomLeft:
                        bl = r;
                        break;
                    case CornerType.BottomRight:
                        br = r;
                        break;
                    case CornerType.TopLeft:
                        tl = r;
                        break;
                    case CornerType.TopRight:
                        tr = r;
                        break;
                }

                System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath();
                if (tl > 0)
                {
                    Path.AddArc(Box.Left, Box.Top, tl, tl, 180, 90);
                }
                Path.AddLine(Box.Left + tl, Box.Top, Box.Right - tr, Box.Top);
                if (tr > 0)
                {
                    Path.AddArc(Box.Right - tr, Box.Top, tr, tr, 270, 90);
                }
                Path.AddLine(Box.Right, Box.Top + tr, Box.Right, Box.Bottom - br);
                if (br > 0)
                {
                    Path.AddArc(Box.Right - br, Box.Bottom - br, br, br, 0, 90);
                }
                Path.AddLine(Box.Right - br, Box.Bottom, Box.Left + bl, Box.Bottom);
                if (bl > 0)
                {
                    Path.AddArc(Box.Left, Box.Bottom - bl, bl, bl, 90, 90);
                }
                Path.AddLine(Box.Left, Box.Bottom - bl, Box.Left, Box.Top + tl);
                Path.CloseFigure();

                Canvas.DrawPath(P, Path);
                Path.Dispose();
            }

        }

        public void Dispose()
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                ((IElement)Elements[i]).Dispose();
            }
            // Emptying the list means a second Dispose touches no children; the static pens are
            // shared and stay.
            Elements.Clear();
        }

        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            MyWide = Wide;
            IElement El = null;
            ICellElement CEl = null;

            // Both arrays are rebuilt on every Measure, sized from the current column count.
            ColWidths = new int[MyColumns];
            bool[] Assigned = new bool[MyColumns];
            Rows.Clear();
            Heights.Clear();

            //Calculate width
            //Set col widths first
            int Width = 0;
            // Only the first row's cells set column widths, and only cells that implement
            // ICellElement; later rows follow these widths.
            for (int i = 0; i < Elements.Count && i < MyColumns; i++)
            {
                El = (IElement)Elements[i];
                if (El is ICellElement)
                {
                    CEl = (ICellElement)El;
                    Assigned[i] = false;
                    if (!String.IsNullOrEmpty(CEl.CellWidth))
                    {
                        if (CEl.CellWidth.EndsWith("%"))
                        {
                            Width = Tools.ToInt(CEl.CellWidth.Substring(0, CEl.CellWidth.Length - 1));
                            if (Width < 0) Width = 0;
                            // A percent is taken of the full Wide; e.g. "25%" of 800 gives 200,
                            // and negative numbers clamp to 0.
                            ColWidths[i] = (int)Math.Round((float)(Wide * Width) / 100);
                            Assigned[i] = true;
                        }
                        else if (CEl.CellWidth.EndsWith("px"))
                        {
                            Width = Tools.ToInt(CEl.CellWidth.Substring(0, CEl.CellWidth.Length - 2));
                            if (Width < 0) Width = 0;
                            ColWidths[i] = Width;
                            Assigned[i] = true;
                        }
                        else
                        {
                            // A bare number is read as pixels, the same as "px".
                            Width = Tools.ToInt(CEl.CellWidth);
                            if (Width < 0) Width = 0;
                            ColWidths[i] = Width;
                            Assigned[i] = true;
                        }
                    }
                }
                else
                {
                    Assigned[i] = false;
                }
            }

            int OccupiedWidth = 0;
            int NumAssigned = 0;
            for (int i = 0; i < Assigned.Length; i++)
            {
                if (Assigned[i])
                {
                    OccupiedWidth += ColWidths[i];
                    NumAssigned++;
                }
            }

            //If we exceed availble width, adjust for it proportionally
            if (OccupiedWidth > Wide)
            {
                // Assigned columns shrink by one factor; e.g. 600 and 400 with Wide 800 give
                // factor 0.8, so 480 and 320.
                float Factor = ((float)Wide) / ((float)OccupiedWidth);
                for (int i = 0; i < Assigned.Length; i++)
                {
                    if (Assigned[i])
                    {
                        ColWidths[i] = (int)Math.Round(ColWidths[i] * Factor);
                    }
                }
            }

            //Recount...
            OccupiedWidth = 0;
            for (int i = 0; i < Assigned.Length; i++)
            {
                if (Assigned[i])
                {
                    OccupiedWidth += ColWidths[i];
                }
            }

            int Remaining = 0;

            if (NumAssigned < MyColumns)
            {
                // Unassigned columns split the leftover width equally; e.g. Wide 800 with 300
                // assigned and two free columns gives 250 each.
                Remaining = (int)Math.Round((float)(Wide - OccupiedWidth) / (float)(MyColumns - NumAssigned));
                for (int i = 0; i < Assigned.Length; i++)
                {
                    if (!Assigned[i])
                    {
                        ColWidths[i] = Remaining;
                        Assigned[i] = true;
                    }
                }
            }

            Size S;

            int Count = 0;
            int RowWide = 0;
            int RowHigh = 0;

            int MaxWide = 0;
            int MaxHigh = 0;

            for (int i = 0; i < Elements.Count; i++)
            {
                El = (IElement)Elements[i];

                // Children still at the default font size take the table's size.
                if (El is ITextElement && ((ITextElement)El).FontSize == FontSizes.Default)
                {
                    ((ITextElement)El).FontSize = this.FontSize;
                }

                // Each child is measured 4 pixels narrower than its column less both paddings.
                S = El.Measure(Canvas, ColWidths[Count] - Padding - Padding - 4, High, IsPrinter);
                RowWide += ColWidths[Count];
                if (S.Height > RowHigh)
                {
                    RowHigh = S.Height;
                }

                Count++;
                if (Count >= MyColumns)
                {
                    Count = 0;

                    if (MaxWide < RowWide)
                    {
                        MaxWide = RowWide;
                    }
                    // Rows and Heights get one entry per row of this Measure. A full row's height
                    // is its tallest cell plus two paddings.
                    Rows.Add(RowWide);
                    // The row height gets two paddings, and MaxHigh collects the heights of all
                    // rows.
                    RowHigh += Padding + Padding;
                    MaxHigh += RowHigh;
                    Heights.Add(RowHigh);
                    RowWide = 0;
                    RowHigh = 0;
                }
            }
            // A partial last row is recorded too, its width summed over only the cells it has.
            if (Count > 0)
            {
                if (RowWide > MaxWide)
                {
                    MaxWide = RowWide;
                }
                Rows.Add(RowWide);
                RowHigh += Padding + Padding;
                MaxHigh += RowHigh;
                Heights.Add(RowHigh);
            }

            // The width is the widest row and the height is the sum of all row heights.
            MySize = new Size(MaxWide, MaxHigh);

            return MySize;
        }


        /// <summary>
        /// Returns the rectangle from the last Render; it stays empty until the first Render.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                return MyBounds;
            }
        }

        /// <summary>
        /// Children are tried in order; the first whose bounds contain the point and which returns
        /// a handler wins, and that handler is kept for OnMouseUp. Returns null when none accepts.
        /// </summary>
        public IMouseElement OnMouseDown(int X, int Y)
        {
            CurrentMouseElement = null;

            IMouseElement Element;
            for (int i = 0; i < Elements.Count; i++)
            {
                if (Elements[i] is IMouseElement)
                {
                    Element = (IMouseElement)Elements[i];
                    if (Element.Bounds.Contains(X, Y))
                    {
                        CurrentMouseElement = Element.OnMouseDown(X, Y);
                        if (CurrentMouseElement != null)
                        {
                            return CurrentMouseElement;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Forwards the release once to the handler chosen by the last press, then drops it.
        /// </summary>
        public void OnMouseUp(int X, int Y)
        {
            if (CurrentMouseElement != null)
            {
                CurrentMouseElement.OnMouseUp(X, Y);
                CurrentMouseElement = null;
            }
        }
    }
}
