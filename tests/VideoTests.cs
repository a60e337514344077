using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teltevex.Client;
using Teltevex.KioskLibrary.Players;
using Teltevex.KioskLibrary.TouchControls;
using WMPLib;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// A video element opens the player page with its bar; the bar's buttons reach the player; a clip ends by itself.
	/// </summary>
	[Collection("Kiosk")]
	public class VideoTests
	{
		/// <summary>Taps the video element with the text.</summary>
		static void TapVideo(TestPage P, string Text)
		{
			P.Tap(((ArrayList)TestKit.Get(P, "Elements")).ToArray().First(E => E is VideoElement && (string)TestKit.Get(E, "MyText") == Text));
		}

		/// <summary>Taps a button of the video bar.</summary>
		static void TapBar(TestPage P, string Name)
		{
			VideoBar Bar = (VideoBar)TestKit.Get(P, "MyVideoBar");
			Rectangle R = ((Teltevex.Client.TouchGUI.Button)TestKit.Get(Bar, Name)).Bounds;
			P.Tap(new Point(Bar.Bounds.X + R.X + R.Width / 2, Bar.Bounds.Y + R.Y + R.Height / 2));
		}

		[Fact]
		public void VideoPlaysPausesRestartsAndGoesBack()
		{
			string Log = AppSettings.ContentFolder + "Errors.log";
			using (Form F = new Form())
			using (TestPage P = new TestPage())
			{
				F.ClientSize = new Size(800, 600);
				P.Dock = DockStyle.Fill;
				F.Controls.Add(P);
				F.Show();
				P.Go(TestKit.Data("media", "video.xml"));
				AxWindowsMediaPlayer Player = P.Controls.Cast<Control>().Select(C => C.Controls.OfType<AxWindowsMediaPlayer>().FirstOrDefault()).First(C => C != null);
				List<int> States = new List<int>();
				Player.PlayStateChange += new _WMPOCXEvents_PlayStateChangeEventHandler((S, E) => States.Add(E.newState));

				TapVideo(P, "Our clip");
				VideoBar Bar = (VideoBar)TestKit.Get(P, "MyVideoBar");
				Assert.True(Bar.Visible && Player.Parent.Visible);
				Assert.EndsWith("/clip.wmv", P.Url.AbsolutePath);
				Assert.Equal(3, States.Last());
				Assert.True(TestKit.WaitFor(() => Bar.Time != null && System.Text.RegularExpressions.Regex.IsMatch(Bar.Time, "^0:0[1-9]$"), 4000), "time shown: " + Bar.Time);

				TapBar(P, "MyPlay");
				Assert.Equal(2, States.Last());
				double At = Player.Ctlcontrols.currentPosition;
				TestKit.WaitFor(() => false, 300);
				Assert.Equal(At, Player.Ctlcontrols.currentPosition);
				TapBar(P, "MyPlay");
				Assert.Equal(3, States.Last());
				TapBar(P, "MyRestart");
				Assert.True(Player.Ctlcontrols.currentPosition < 0.5);

				// Back from the page after it plays the clip again.
				P.Go(TestKit.Data("elem", "second.xml"));
				P.GoBack();
				Assert.True(Bar.Visible && Player.Parent.Visible);
				Assert.EndsWith("/clip.wmv", P.Url.AbsolutePath);
				Assert.Equal(3, States.Last());

				P.GoBack();
				Assert.Equal(1, States.Last());
				Assert.False(Bar.Visible || Player.Parent.Visible);
				Assert.EndsWith("/video.xml", P.Url.AbsolutePath);

				// A missing file is logged and the page comes back.
				long Before = File.Exists(Log) ? new FileInfo(Log).Length : 0;
				TapVideo(P, "Gone");
				Assert.Contains("File not found 'missing.wmv'", File.ReadAllText(Log).Substring((int)Before));
				Assert.False(Bar.Visible);
				Assert.EndsWith("/video.xml", P.Url.AbsolutePath);
				Assert.Equal(0, P.HistoryPosition);

				// A clip with a length shows it beside the elapsed time and, when it ends, the page comes back by itself.
				TapVideo(P, "Short clip");
				Assert.True(TestKit.WaitFor(() => Bar.Time.EndsWith(" / 0:02"), 2500), "time shown: " + Bar.Time);
				Assert.True(TestKit.WaitFor(() => !Player.Parent.Visible, 3000));
				Assert.Equal(1, States.Last());
				Assert.False(Bar.Visible);
				Assert.EndsWith("/video.xml", P.Url.AbsolutePath);
			}
		}
	}
}
