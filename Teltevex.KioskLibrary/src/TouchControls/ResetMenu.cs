/*
 * A right-aligned Reset button, drawn as a rounded bar, that raises OnSelect when a press made on
 * it is released. OnMouseDown sets Pressed only inside the bounds recorded by the last Render,
 * Render picks the pressed or plain colours from that flag, and OnMouseUp clears it and invokes
 * the subscribers. The release position is not checked, so a press that began on the button fires
 * OnSelect wherever it ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.TouchGUI;
using Teltevex.KioskLibrary.Data;

namespace Teltevex.KioskLibrary.TouchControls
{
    class ResetMenu : IElement, IMouseElement
    {
        private bool MyVisible = true;
        private VEmpty MyOnSelect;
        public event VEmpty OnSelect
        {
            // Lock-free subscribe. The loop retries until no other thread changed MyOnSelect between the
            // read and the swap, so a handler added at the same time is never lost.
            add
            {
                VEmpty Current;
                VEmpty Original;
                Current = MyOnSelect;
                do
                {
                    Original = Current;
                    VEmpty Updated = (VEmpty)Delegate.Combine(Original, value);
                    Current = Interlocked.CompareExchange(ref MyOnSelect, Updated, Original);
                }
                while (Current != Original);
            }
            // Same retry loop as add; removing a handler that is not subscribed leaves the list as
            // it was.
            remove
            {
                VEmpty Current;
                VEmpty Original;
                Current = MyOnSelect;
                do
                {
                    Original = Current;
                    VEmpty Updated = (VEmpty)Delegate.Remove(Original, value);
                    Current = Interlocked.CompareExchange(ref MyOnSelect, Updated, Original);
                }
                while (Current != Original);
            }
        }

        /// <summary>
        /// Set by OnMouseDown, cleared by OnMouseUp, and read by Render to pick the colours.
        /// </summary>
        bool Pressed = false;
        public bool Visible
        {
            get
            {
                return MyVisible;
            }
            set
            {
                MyVisible = value;
            }
        }

        public int GetHeight()
        {
            // 80% of the bar height plus 3 pixels of border on each side: a bar of 40 gives 32 + 6
            // = 38.
            return (int)(Style.DefaultBarHeight * 0.8) + 6;
        }

        Size MySize;
        public Size Size
        {
            get { return MySize; }
        }
        public AlignTypes Align
        {
            get { return AlignTypes.Right; }
        }

        Rectangle MyBounds;
        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
        {
            // Recorded for OnMouseDown; the height comes from GetHeight, not from the measured
            // size.
            MyBounds = new Rectangle(Center - FinalWide / 2, PosY,
                FinalWide, GetHeight());

            Art.FillRoundRectangle(Canvas, Style.MenuBrush,
                MyBounds, Style.DefaultRoundingAmount);

            if (Pressed)
            {
                Art.FillRoundRectangle(Canvas, Style.GetForeBrush(MyBounds),
                    new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6), 0.4f);

                Art.DrawTextInMiddle(Canvas, Language.Get("Reset"), Style.DefaultMargin * 1.5f,
                    Style.SymbolBrush, new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6));
            }
            else
            {
                Art.FillRoundRectangle(Canvas, System.Drawing.Brushes.White,
                    new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6), 0.4f);

                Art.DrawTextInMiddle(Canvas, Language.Get("Reset"), Style.DefaultMargin * 1.5f,
                    System.Drawing.Brushes.Black, new Rectangle(MyBounds.Left + 3, MyBounds.Top + 3, MyBounds.Width - 6, MyBounds.Height - 6));
            }
        }
        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            // A quarter of the offered width less one margin: 1000 with margin 10 gives 240.
            MySize = new Size(Wide / 4 - Style.DefaultMargin,
                GetHeight());
            return MySize;
        }
        public void Dispose()
        {
        }

        public Rectangle Bounds
        {
            get { return MyBounds; }
        }

        public IMouseElement OnMouseDown(int X, int Y)
        {
            // Before the first Render the bounds are empty, so no point matches.
            if (MyBounds.Contains(X, Y))
            {
                Pressed = true;
                return this;
            }
            return null;
        }

        public void OnMouseUp(int X, int Y)
        {
            if (Pressed)
            {
                // Cleared before the handlers run, so a redraw they cause shows the button
                // released.
                Pressed = false;
                // MyOnSelect is null while nobody is subscribed.
                if (MyOnSelect != null)
                {
                    MyOnSelect();
                }
            }
        }

    }
}
