using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.TouchGUI;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// Which page an attract option starts.
	/// </summary>
	public enum AttractOptionTypes { Home }

	/// <summary>
	/// A choice on the attract screen: a touch on it starts the home page.
	/// </summary>
	public class AttractOption
	{
		internal String Text;
		internal String Description;
		internal Bitmap Image;
		internal Rectangle Bounds;
	}

	/// <summary>
	/// The attract screen that a kiosk shows while nobody uses it; the base of any replacement.
	/// </summary>
	public abstract class IAttract : Control
	{
		/// <summary>
		/// Raised by a touch on the screen.
		/// </summary>
		public event SimpleEventHandler OnStart;

		/// <summary>
		/// Raised by a touch on an option, with the url of the page it starts.
		/// </summary>
		public event VObjectString OnStartUrl;

		/// <summary>Whether the screen moves.</summary>
		public abstract Boolean Animated { get; set; }
		/// <summary>Whether the logo shows.</summary>
		public abstract Boolean ShowLogo { get; set; }
		/// <summary>Whether "Touch To Begin" shows.</summary>
		public abstract Boolean ShowTouchToBegin { get; set; }
		/// <summary>Adds a choice to the screen.</summary>
		public abstract AttractOption AddOption(String NewText, String NewDescription, Bitmap NewImage, AttractOptionTypes NewType);

		/// <summary>
		/// Paints the screen with the given graphics, e.g. into a bitmap.
		/// </summary>
		public void ForcePaint(PaintEventArgs e)
		{
			OnPaint(e);
		}

		/// <summary>Raises OnStart, or OnStartUrl when there is a url.</summary>
		protected void Start(Object Sender, String Url)
		{
			if (Url == null)
			{
				if (OnStart != null)
				{
					OnStart(Sender);
				}
			}
			else if (OnStartUrl != null)
			{
				OnStartUrl(Sender, Url);
			}
		}
	}

	/// <summary>
	/// The default attract screen: the logo, "Touch To Begin" and the options on the background.
	/// </summary>
	public class Attract : IAttract
	{
		private Boolean MyAnimated = true;
		private Boolean MyShowLogo = true;
		private Boolean MyShowTouchToBegin = true;
		private List<AttractOption> MyOptions = new List<AttractOption>();
		private Timer MyTimer = new Timer();
		private Int32 MyTick = 0;

		/// <summary>An animated screen with the logo and "Touch To Begin".</summary>
		public Attract()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			MyTimer.Interval = 100;
			MyTimer.Tick += new EventHandler(MyTimer_Tick);
		}

		public override Boolean Animated
		{
			get { return MyAnimated; }
			set { MyAnimated = value; MyTimer.Enabled = value && Visible; }
		}

		public override Boolean ShowLogo
		{
			get { return MyShowLogo; }
			set { MyShowLogo = value; Invalidate(); }
		}

		public override Boolean ShowTouchToBegin
		{
			get { return MyShowTouchToBegin; }
			set { MyShowTouchToBegin = value; Invalidate(); }
		}

		public override AttractOption AddOption(String NewText, String NewDescription, Bitmap NewImage, AttractOptionTypes NewType)
		{
			AttractOption Option = new AttractOption();
			Option.Text = NewText;
			Option.Description = NewDescription;
			Option.Image = NewImage;
			MyOptions.Add(Option);
			PerformLayout();
			Invalidate();
			return Option;
		}

		/// <summary>
		/// The animation (a pulsing "Touch To Begin") runs only while the screen shows.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			MyTimer.Enabled = MyAnimated && Visible;
			base.OnVisibleChanged(e);
		}

		private void MyTimer_Tick(Object Sender, EventArgs e)
		{
			MyTick++;
			Invalidate(TouchBounds);
		}

		private Rectangle TouchBounds
		{
			get { return new Rectangle(0, Height * 11 / 20, Width, Height / 10); }
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			foreach (AttractOption Option in MyOptions)
			{
				if (Option.Bounds.Contains(e.Location))
				{
					Start(Option, AppSettings.HomePage);
					return;
				}
			}
			Start(this, null);
		}

		/// <summary>
		/// The options share the bottom quarter.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			Int32 M = Style.DefaultMargin;
			for (Int32 i = 0; i < MyOptions.Count; i++)
			{
				Int32 W = Width / MyOptions.Count;
				MyOptions[i].Bounds = new Rectangle(i * W + M, Height * 3 / 4 - M, W - M - M, Height / 4);
			}
			base.OnLayout(e);
		}

		/// <summary>
		/// The logo fills the upper half and the words lie below it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics G = e.Graphics;
			G.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Style.PaintBackground(G, Width, Height, false, true);
			if (MyShowLogo && AppSettings.LogoWhite != null)
			{
				Art.DrawImageInMiddle(G, AppSettings.LogoWhite, new Rectangle(0, Height / 10, Width, Height * 2 / 5), Style.DefaultMargin);
			}
			if (MyShowTouchToBegin)
			{
				Int32 Alpha = MyAnimated ? (Int32)(155 + 100 * Math.Sin(MyTick / 4.0)) : 255;
				using (SolidBrush B = new SolidBrush(Color.FromArgb(Alpha, Color.White)))
				{
					Art.DrawTextInMiddle(G, Language.Get("SplashTouch"), TouchBounds.Height * 0.6f, B, TouchBounds);
				}
			}
			foreach (AttractOption Option in MyOptions)
			{
				using (Brush Face = Style.GetForeBrush(Option.Bounds))
				{
					Art.FillRoundRectangle(G, Face, Option.Bounds, Style.DefaultRoundingAmount);
				}
				Rectangle R = Rectangle.Inflate(Option.Bounds, -Style.DefaultMargin, -Style.DefaultMargin);
				R.Height /= 4;
				if (Option.Image != null)
				{
					Art.DrawImageInMiddle(G, Option.Image, new Rectangle(R.Left, R.Top, R.Width, R.Height * 2), 0);
					R.Y += R.Height * 2;
				}
				Art.DrawTextInMiddle(G, Option.Text ?? "", R.Height * 0.6f, Style.SymbolBrush, R);
				R.Y += R.Height;
				Art.DrawTextInMiddle(G, Option.Description ?? "", R.Height * 0.4f, Style.SymbolBrush, R);
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				MyTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
