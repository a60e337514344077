using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teltevex.Client;
using Teltevex.KioskLibrary.Players;
using Teltevex.KioskLibrary.TouchControls;
using WMPLib;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// A video element opens the player page with its bar; the bar's buttons reach the player.
	/// </summary>
	[Collection("Kiosk")]
	public class VideoTests
	{
		/// <summary>A page viewer on a shown form that takes presses.</summary>
		class Page : PageViewer
		{
			public object Field(object Owner, string Name)
			{
				return Owner.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Owner);
			}

			public void Press(Rectangle R)
			{
				MouseEventArgs Args = new MouseEventArgs(MouseButtons.Left, 1, R.X + R.Width / 2, R.Y + R.Height / 2, 0);
				OnMouseDown(Args);
				OnMouseUp(Args);
			}

			/// <summary>Paints the page and presses the video element with the text.</summary>
			public void PressVideo(string Text)
			{
				using (Bitmap B = new Bitmap(Width, Height)) using (Graphics G = Graphics.FromImage(B)) { OnPaint(new PaintEventArgs(G, new Rectangle(0, 0, Width, Height))); }
				object Element = ((ArrayList)typeof(PageViewer).GetField("Elements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).ToArray().First(E => E.GetType().Name == "VideoElement" && (string)Field(E, "MyText") == Text);
				Press((Rectangle)Element.GetType().GetProperty("Bounds").GetValue(Element));
			}

			public VideoBar Bar { get { return (VideoBar)typeof(PageViewer).GetField("MyVideoBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); } }

			public void PressBar(string Name)
			{
				Rectangle R = ((Teltevex.Client.TouchGUI.Button)Field(Bar, Name)).Bounds;
				R.Offset(Bar.Bounds.Location);
				Press(R);
			}
		}

		[Fact]
		public void VideoPlaysPausesRestartsAndGoesBack()
		{
			string Log = AppSettings.ContentFolder + "Errors.log";
			using (Form F = new Form())
			using (Page P = new Page())
			{
				F.ClientSize = new Size(800, 600);
				P.Dock = DockStyle.Fill;
				F.Controls.Add(P);
				F.Show();
				P.SetPage(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "media", "video.xml")), "GET", null);
				AxWindowsMediaPlayer Player = P.Controls.Cast<Control>().Select(C => C.Controls.OfType<AxWindowsMediaPlayer>().FirstOrDefault()).First(C => C != null);
				List<int> States = new List<int>();
				Player.PlayStateChange += new _WMPOCXEvents_PlayStateChangeEventHandler((S, E) => States.Add(E.newState));

				P.PressVideo("Our clip");
				Assert.True(P.Bar.Visible && Player.Parent.Visible);
				Assert.EndsWith("/clip.wmv", P.Url.AbsolutePath);
				Assert.Equal(3, States.Last());
				Assert.True(TestKit.WaitFor(() => P.Bar.Time == "0:01", 4000), "time shown: " + P.Bar.Time);

				P.PressBar("MyPlay");
				Assert.Equal(2, States.Last());
				double At = Player.Ctlcontrols.currentPosition;
				TestKit.WaitFor(() => false, 300);
				Assert.Equal(At, Player.Ctlcontrols.currentPosition);
				P.PressBar("MyPlay");
				Assert.Equal(3, States.Last());
				P.PressBar("MyRestart");
				Assert.True(Player.Ctlcontrols.currentPosition < 0.5);

				P.GoBack();
				Assert.Equal(1, States.Last());
				Assert.False(P.Bar.Visible || Player.Parent.Visible);
				Assert.EndsWith("/video.xml", P.Url.AbsolutePath);

				// A missing file is logged and the page comes back.
				long Before = File.Exists(Log) ? new FileInfo(Log).Length : 0;
				P.PressVideo("Gone");
				Assert.Contains("File not found 'missing.wmv'", File.ReadAllText(Log).Substring((int)Before));
				Assert.False(P.Bar.Visible);
				Assert.EndsWith("/video.xml", P.Url.AbsolutePath);
				Assert.Equal(0, P.HistoryPosition);
			}
		}
	}
}
