/*
 * Draws a rounded video control bar with a play/pause toggle, a restart button, a caption with an
 * image, and a time box, and turns button clicks into OnPlay, OnPause and OnRestart events. The
 * play button's symbol holds the state: Pause is shown while playing, and Play while paused.
 * OnResize positions the two buttons. Render fills the background, highlight, time box and
 * caption, then calls base.Render.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;
using Style = Teltevex.Client.TouchGUI.Style;
using Button = Teltevex.Client.TouchGUI.Button;

namespace Teltevex.KioskLibrary.TouchControls
{
    public class VideoBar : RenderControl
    {
        public event SimpleEventHandler OnPlay = null;
        public event SimpleEventHandler OnPause = null;
        public event SimpleEventHandler OnRestart = null;

        Button MyPlay = new Button();
        Button MyRestart = new Button();
        string MyTime = "0:00";

        public VideoBar()
        {
            AddRenderControl(MyPlay);
            MyPlay.ButtonAlignment = ButtonAlignments.Left;
            MyPlay.Offset = 5;
            MyPlay.Symbol = Symbols.Pause;
            MyPlay.OnClick += new SimpleEventHandler(MyPlay_OnClick);

            AddRenderControl(MyRestart);
            MyRestart.ButtonAlignment = ButtonAlignments.Left;
            MyRestart.Symbol = Symbols.Restart;
            MyRestart.OnClick += new SimpleEventHandler(MyRestart_OnClick);
        }

        public void Clear()
        {
            MyPlay.Symbol = Symbols.Pause;
            MyTime = "0:00";
            this.Text = null;
        }

        public string Time
        {
            get { return MyTime; }
            // Redraws only when the value really changes, so setting the same time repeatedly
            // costs no repaint.
            set 
            {
                if (MyTime != value)
                {
                    MyTime = value;
                    Invalidate();
                }
            }
        }

        void MyRestart_OnClick(object Sender)
        {
            // Restarting puts the toggle back to the playing state before the listeners are told.
            MyPlay.Symbol = Symbols.Pause;

            if (OnRestart != null)
            { OnRestart(this); }
        }

        void MyPlay_OnClick(object Sender)
        {
            // The symbol shown decides the action: Pause pauses and switches the symbol to Play,
            // and Play does the reverse.
            if (MyPlay.Symbol == Symbols.Pause)
            {
                MyPlay.Symbol = Symbols.Play;
                if (OnPause != null)
                { OnPause(this); }
            }
            else
            {
                MyPlay.Symbol = Symbols.Pause;
                if (OnPlay != null)
                { OnPlay(this); }
            }
        }

        public override void OnResize()
        {
            int Step = (int)(Style.DefaultMargin * 1.5);
            int Size = Height - Step;
            // Example: Height 40 with Step 12 gives Size 28, so Play sits at (6, 6, 28, 28) and
            // Restart at (40, 6, 28, 28).
            MyPlay.Bounds = new Rectangle(Step / 2, Step / 2, Size, Size);
            MyRestart.Bounds = new Rectangle(MyPlay.Bounds.Right + (Step / 2), Step / 2, Size, Size);
        }

        public override void Render(Graphics Canvas)
        {
            int Step = (int)(Style.DefaultMargin * 1.5);
            Art.FillRoundRectangle(Canvas, Style.MenuBrush, new Rectangle(0, 0, Width, Height), Style.DefaultRoundingAmount);

            int hoopMargin = Style.DefaultMargin / 4;
            // A highlight circle behind the play button, enlarged by a quarter margin on each side
            // and reduced by the shadow width.
            Canvas.FillEllipse(Style.HighlightBrush, MyPlay.Bounds.Left - hoopMargin, MyPlay.Bounds.Top - hoopMargin, MyPlay.Bounds.Width + hoopMargin + hoopMargin - Style.ShadowWidth, MyPlay.Bounds.Height + hoopMargin + hoopMargin - Style.ShadowWidth);

            // The time box fills the right-most two heights, inset by Step at the top and bottom.
            // Example: Width 400, Height 40 and Step 12 give x 320, y 12, width 68 and height 16.
            Rectangle timeRectangle = new Rectangle(Width - Height - Height, Step, Height + Height - Step, Height - Step - Step);
            Art.FillRoundRectangle(Canvas, Style.TitleBrush, timeRectangle, Style.DefaultRoundingAmount);
            Art.DrawTextInMiddle(Canvas, Time, timeRectangle.Height * 0.5f, Style.TitleTextBrush, timeRectangle);

            // The caption box starts two heights from the left. Its width is Width minus the
            // time box, seven steps and one Height.
            Rectangle textRectangle = new Rectangle(Height + Height, Step, Width - timeRectangle.Width - (Step * 7) - Height, Height - Step - Step);
            Art.FillRoundRectangle(Canvas, Style.MenuBrush, textRectangle, Style.DefaultRoundingAmount);
            Art.DrawImageInMiddle(Canvas, VideoElement.VideoImage, new Rectangle(textRectangle.Left + 2, textRectangle.Top + 3, textRectangle.Height - 4, textRectangle.Height - 6), 0);
            // The text starts one box height right of the caption box's left edge, leaving a
            // square for the image drawn just before it.
            Art.DrawTextInMiddleLeft(Canvas, Text, textRectangle.Height * 0.5f, Style.TextBrush, new Rectangle(textRectangle.Left + textRectangle.Height, textRectangle.Top, textRectangle.Width - textRectangle.Height, textRectangle.Height));
            
            base.Render(Canvas);
        }
    }
}
