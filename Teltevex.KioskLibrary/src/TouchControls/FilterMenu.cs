/*
 * A touch menu element that lists the groups produced by a filter, either as one collapsed bar
 * showing the filter name and a plus symbol, or expanded as a header with one row per group and a
 * count badge. Assigning Filter fills MyItems from the filter's options; GetHeight, Render and
 * both mouse handlers read from MyItems. Render stores MyBounds, and the mouse handlers hit-test
 * against the bounds from the last render. When collapsed, a press sets Pressed and the release
 * raises OnShow. When expanded, a press highlights a row through Selected, and the release clears
 * the highlight and raises OnSelect with that row's values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Teltevex.KioskLibrary.Data;
using Teltevex.Client.TouchGUI;
using Teltevex.Client.GUI;

namespace Teltevex.KioskLibrary.TouchControls
{

    class FilterMenu:IElement,IMouseElement
    {
        public FilterMenu()
        {
        }
        private Filter MyFilter = null;
        private List<FilterItem[]> MyItems = null;
        /// <summary>
        /// Index into MyItems of the row highlighted between press and release, or -1 when no row
        /// is highlighted.
        /// </summary>
        private int Selected = -1;

        public event FilterSelectHandler OnSelect;
        public event FilterShowHandler OnShow;
        /// <summary>
        /// Set only by Measure, and returned by Size.
        /// </summary>
        private System.Drawing.Size MySize;

        /// <summary>
        /// Fills a circle with the fore brush, then writes Count in an inner box inset by a tenth
        /// of the width on each side. For example, a 30 px box gives Bord 3, a 24 px inner box and
        /// text 18 px high.
        /// </summary>
        private void RenderNumber(Graphics Canvas, Rectangle Box, int Count)
        {
            Canvas.FillEllipse(Style.GetForeBrush(Box), Box);
            int Bord = Box.Width / 10;

            Box = new Rectangle(Box.Left + Bord, Box.Top + Bord, Box.Width - Bord - Bord, Box.Height - Bord - Bord);
            Art.DrawTextInMiddle(Canvas, Count.ToString(), Box.Height * 0.75f, Style.SymbolBrush, Box);
        }
        /// <summary>
        /// Uses the same circle and inset as RenderNumber but draws the plus symbol path instead of
        /// a number.
        /// </summary>
        private void Renderplus(Graphics Canvas, Rectangle Box)
        {
            Canvas.FillEllipse(Style.GetForeBrush(Box), Box);
            int Bord = Box.Width / 10;

            Box = new Rectangle(Box.Left + Bord, Box.Top + Bord, Box.Width - Bord - Bord, Box.Height - Bord - Bord);
            Canvas.FillPath(Style.SymbolBrush, Art.GetSymbols(Symbols.Plus, Box));
        }
        public bool Collapsed { get { return MyCollapsed; } set { MyCollapsed = value; } }
        public bool Visible { get { return MyVisible; } set { MyVisible = value; } }

        /// <summary>
        /// Number of rows (value groups), not the sum of their counts; 0 until Filter is assigned.
        /// </summary>
        public int Count
        {
            get 
            {
                if (MyItems == null) { return 0; }
                else { return MyItems.Count; }
            }
        }



        /// <summary>
        /// Collapsed, the height is one 80% bar plus 6 px of border. Expanded, it is the header
        /// (two margins) plus 6 px, plus ItemHigh + 3 for each row. With DefaultBarHeight 50 and
        /// DefaultMargin 10, ItemHigh is 40, four rows give 20 + 6 + 4 * 43 = 198, and collapsed
        /// gives 46. Expanded with no items, it gives 0.
        /// </summary>
        public int GetHeight()
        {
            if (Collapsed)
            {
                return (int)(Style.DefaultBarHeight * 0.8) + 6;
            }
            else
            {
                if (MyItems == null) { return 0; }
                int ItemHigh = (int)(Style.DefaultBarHeight * 0.8);
                return Style.DefaultMargin*2+6+MyItems.Count * (ItemHigh+3);
            }
        }
        public Filter Filter
        {
            get { return MyFilter; }
            set 
            { 
                MyFilter = value;
                // The groups are built once here, so later changes to the filter's options appear
                // only after Filter is assigned again.
                MyItems = MyFilter.GetItems(MyFilter.Options);
            }
        }
        public Size Size
        {
            get { return MySize; }
        }
        /// <summary>
        /// Always right-aligned, whatever the layout asks for.
        /// </summary>
        public AlignTypes Align
        {
            get { return AlignTypes.Right; }
        }
        private bool MyVisible = true;
        private bool MyCollapsed = false;
        private bool Pressed = false;
        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
        {
            // Centred on Center with the full FinalWide width; the rectangle is kept for
            // hit-testing in OnMouseDown.
            MyBounds = new Rectangle(Center - FinalWide / 2, PosY, FinalWide, GetHeight());
            Art.FillRoundRectangle(Canvas, Style.MenuBrush, MyBounds,Style.DefaultRoundingAmount);
            if (Collapsed)
            {
                // Square sits at the right end of the bar: its left edge is Right - Height + 9, it
                // is inset 9 px from top and bottom, and its side is Height - 18.
                Rectangle Square = new Rectangle(MyBounds.Right - MyBounds.Height+9, MyBounds.Top + 9, MyBounds.Height - 18, MyBounds.Height - 18);

                // While pressed, the colours are inverted: fore brush with symbol-coloured text
                // instead of white with black text.
                if (Pressed)
                {
                    Art.FillRoundRectangle(Canvas, Style.GetForeBrush(MyBounds), new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6),0.4f);
                    if (Filter != null)
                    {
                        Art.DrawTextInMiddle(Canvas, Filter.Name, Style.DefaultMargin*1.5f, Style.SymbolBrush, new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6));
                    }
                }
                else
                {
                    Art.FillRoundRectangle(Canvas, Brushes.White, new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6),0.4f);
                    if (Filter != null)
                    {
                        Art.DrawTextInMiddle(Canvas, Filter.Name, Style.DefaultMargin*1.5f, Brushes.Black, new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6));
                    }
                }
                Renderplus(Canvas, Square);
                
            }
            else
            {
                // Header strip of height DefaultMargin * 2 at the top; the rows start 6 px below
                // it.
                Art.FillRoundRectangle(Canvas,Style.GetLabelBrush(MyBounds), new Rectangle(MyBounds.Left+3,MyBounds.Top+3,MyBounds.Width-6,Style.DefaultMargin*2),0.4f);
                if(Filter != null)
                {
                    Art.DrawTextInMiddle(Canvas,Filter.Name,Style.DefaultMargin*1.5f,Style.SymbolBrush,new Rectangle(MyBounds.Left+3,MyBounds.Top+3,MyBounds.Width-6,Style.DefaultMargin*2));

                    Rectangle ItemBox, InnerBox, CountBox;

                    FilterItem[] Item;

                    int Total = 0;
                    int GapSize = 0;
                    double Min = 0;
                    double Max = 0;
                    // The extremes are taken from the first value of the first group and the last
                    // value of the last group. For string filters, Min and Max stay 0.
                    if (MyFilter.Type == FilterTypes.FilterDouble || MyFilter.Type == FilterTypes.FilterMoney)
                    {
                        Min = (double)MyItems[0][0].Value;
                        Max = (double)MyItems[MyItems.Count - 1][MyItems[MyItems.Count - 1].Length - 1].Value;
                    }
                    else if (MyFilter.Type == FilterTypes.FilterInt32)
                    {
                        Min = (int)MyItems[0][0].Value;
                        Max = (int)MyItems[MyItems.Count - 1][MyItems[MyItems.Count - 1].Length - 1].Value;
                    }
                    // GapSize is the width of each numeric bucket, used to label range rows.
                    GapSize = Filter.GetGap(Min, Max, Filter.Options);
                    // Rounds Min down to a multiple of GapSize, for example Min 37 with gap 10
                    // gives 30; a Min already on a multiple moves one bucket lower. Range rows
                    // recompute Start before using it.
                    int Start = (int)(GapSize * Math.Floor(Min / GapSize));
                    if (Start == Min) { Start -= GapSize; }
                    // If any group holds more than one value, every row is drawn as a group with a
                    // summed count; otherwise each row shows its single value.
                    bool Range = false;
                    for (int Index = 0; Index < MyItems.Count; Index++)
                    {
                        if (MyItems[Index].Length > 1)
                        {
                            Range = true;
                            break;
                        }
                    }
                    int ItemHigh = (int)(Style.DefaultBarHeight * 0.8);
                    string Symbol = null;
                    // Money values are prefixed with the pound sign, both for single values and
                    // for both ends of a range.
                    if (Filter.Type == FilterTypes.FilterMoney) { Symbol = "£"; }
                    Brush Col = null;
                    for (int Index = 0; Index < MyItems.Count; Index++)
                    {
                        // The row top uses the same arithmetic as GetHeight and OnMouseDown:
                        // header (two margins) + 6, then ItemHigh + 3 per row.
                        ItemBox = new Rectangle(MyBounds.Left + 3, MyBounds.Top + Style.DefaultMargin * 2 + 6 + Index * (ItemHigh + 3), MyBounds.Width - 6, ItemHigh);
                        if (Selected == Index)
                        {
                            Col = Style.SymbolBrush;
                            Art.FillRoundRectangle(Canvas, Style.GetForeBrush(ItemBox), ItemBox,0.4f);
                        }
                        else
                        {
                            Col = Style.TextBrush;
                            Art.FillRoundRectangle(Canvas, Brushes.White, ItemBox, 0.4f);                            
                        }

                        // InnerBox holds the label and leaves a square of row height on the right;
                        // CountBox is that square inset by 3 px.
                        InnerBox = new Rectangle(ItemBox.Left + 3, ItemBox.Top, ItemBox.Width - 3 - ItemBox.Height, ItemBox.Height);
                        CountBox = new Rectangle(InnerBox.Right + 3, InnerBox.Top + 3, InnerBox.Height - 6, InnerBox.Height - 6);

                        Item = MyItems[Index];
                        if (!Range)
                        {
                            //Only one value
                            Art.DrawTextInMiddleLeft(Canvas, Symbol+Item[0].Value.ToString(), ItemBox.Height * 0.75f, Col, InnerBox);
                            RenderNumber(Canvas, CountBox, Item[0].Count);
                        }
                        else
                        {
                            //More than one value
                            Total = 0;
                            // The badge shows the sum of the counts of every value in the group.
                            for (int IndexItem = 0; IndexItem < Item.Length; IndexItem++)
                            {
                                Total += Item[IndexItem].Count;
                            }
                            // A string group with one value shows that value; a group with several
                            // is labelled as the catch-all "Other".
                            if (Filter.Type == FilterTypes.FilterString)
                            {
                                if (Item.Length == 1)
                                {
                                    Art.DrawTextInMiddleLeft(Canvas, Item[0].Value.ToString(), ItemBox.Height * 0.75f, Col, InnerBox);
                                }
                                else
                                {
                                    Art.DrawTextInMiddleLeft(Canvas, "Other", ItemBox.Height * 0.75f, Col, InnerBox);
                                }
                                RenderNumber(Canvas, CountBox, Total);
                            }
                            else
                            {
                                if (Filter.Type == FilterTypes.FilterDouble || Filter.Type == FilterTypes.FilterMoney)
                                {
                                    // The label is the bucket of the group's first value, rounded
                                    // down to a multiple of GapSize. For example, 1234.5 with gap
                                    // 500 on a money filter gives "£1000 - £1500".
                                    Start = (int)(GapSize * Math.Floor((double)Item[0].Value / GapSize));
                                }
                                else
                                {
                                    // Int32 values are unboxed as int before being widened to
                                    // double for the floor.
                                    Start = (int)(GapSize * Math.Floor((double)(int)Item[0].Value / GapSize));
                                }
                                Art.DrawTextInMiddleLeft(Canvas, Symbol + Start.ToString() + " - " + Symbol + (Start + GapSize).ToString(), ItemBox.Height * 0.75f, Col, InnerBox);
                                RenderNumber(Canvas, CountBox, Total);
                            }
                        }

                    }
                }
            }
        }

        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            // Width is a quarter of the offered width minus one margin, for example 800 gives 200
            // - DefaultMargin; height follows GetHeight.
            MySize = new Size(Wide/4-Style.DefaultMargin, GetHeight());
            return MySize;

           
        }
        public void Dispose() { }


        private Rectangle MyBounds;

        public Rectangle Bounds
        {
            get { return MyBounds; }
        }

      

        /// <summary>
        /// Collapsed: a press anywhere on the bar is held until release. Expanded: the header is
        /// ignored, and the row is (Y - top - header) / (ItemHigh + 3), so the 3 px gap belongs
        /// to the row above. The element is returned only when the highlighted row changed.
        /// </summary>
        public IMouseElement OnMouseDown(int X, int Y)
        {
            
            if (Collapsed)
            {
                if (MyBounds.Contains(X, Y))
                {
                    Pressed = true;
                    return this;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                //Find the index of the item
                int ItemHigh = (int)(Style.DefaultBarHeight * 0.8);
                int YPos = Y - MyBounds.Top;
                if (YPos < Style.DefaultMargin * 2 + 6)
                {
                    return null;
                }

                // Offset below the header divided by the row pitch. With DefaultMargin 10 and
                // ItemHigh 40, a press 70 px below the top gives (70 - 26) / 43 = 1, the second
                // row.
                int Index = (Y - Style.DefaultMargin * 2 - 6 - MyBounds.Top) / (ItemHigh + 3);
                int OldSelected = Selected;
                // A press below the last row clears the highlight, which counts as a change and
                // returns the element.
                Selected = -1;
                if (Index >= 0 && Index < MyItems.Count)
                {
                    Selected = Index;
                    
                }
                if (OldSelected != Selected)
                {
                    return this;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The release position is ignored; releasing anywhere completes the press.
        /// </summary>
        public void OnMouseUp(int X, int Y)
        {
            if (Collapsed)
            {
                if (Pressed)
                {
                    Pressed = false;
                    if (OnShow != null)
                    {
                        OnShow(Filter);

                    }
                }
            }
            else
            {            
                if (Selected > -1)
                {
                    int OldSelected = Selected;
                    // The highlight is cleared before the event is raised, so a redraw triggered
                    // by the handler shows no selected row.
                    Selected = -1;
                    if (OnSelect != null)
                    {
                        // Passes the whole value array of the released row, which holds several
                        // values for range or "Other" groups.
                        OnSelect(Filter, MyItems[OldSelected]);

                    }
                }
            }

        }
    }
}
