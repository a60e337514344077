/*
 * Hosts a Windows Media Player ActiveX control that fills this control and plays a file or URL. It
 * raises OnEnded when the media finishes, fails or cannot start. Once a second it raises OnTime
 * with an elapsed/total time text, or "Buffering..." while the player buffers. Playing turns true
 * only after the player reports state 3 with a filename set. Until then, media errors are ignored,
 * and a stop does not count as the end. Loaded records whether the player was created. When it was
 * not, Play reports an error and ends at once.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.User;
using WMPLib;

namespace Teltevex.KioskLibrary.Players
{
	class WMPHolder : Control
	{
		private AxWindowsMediaPlayer MyWMVideo;
		public event EventHandler OnEnded;
		public event VObjectString OnTime;
		private bool Playing {
			get { return MyPlaying; }
			set { MyPlaying = value; Console.WriteLine("Playing " + MyPlaying); }
		}
		private bool MyPlaying = false;
		private bool Loaded = false;
		private string MyFilename = null;
		private bool IsUrl = false;

		public WMPHolder()
		{
			MyWMVideo = new AxWindowsMediaPlayer();
			Controls.Add(MyWMVideo);

			// If creation fails before Loaded is set, the catch leaves Loaded false and no player
			// events are hooked.
			try
			{
				MyWMVideo.Create();
				MyWMVideo.enableContextMenu = false;
				MyWMVideo.uiMode = "none";
				MyWMVideo.stretchToFit = true;
				Loaded = true;
				MyWMVideo.PlayStateChange += new _WMPOCXEvents_PlayStateChangeEventHandler(MyVideo_PlayStateChange);
				MyWMVideo.ErrorEvent += new System.EventHandler(MyVideo_ErrorEvent);
				MyWMVideo.MediaError += new _WMPOCXEvents_MediaErrorEventHandler(MyVideo_MediaError);
				MyWMVideo.Size = ClientSize;
				MyWMVideo.Buffering +=new _WMPOCXEvents_BufferingEventHandler(MyWMVideo_Buffering);
				// Dispose removes this handler again.
				Timers.OnSecond +=new SimpleEventHandler(Timers_OnSecond);
			}
			catch
			{
			}
		}

		private void MyWMVideo_Buffering(object sender, _WMPOCXEvents_BufferingEvent e)
		{
			if (OnTime != null) OnTime(this, "Buffering...");
		}

		void Timers_OnSecond(object Sender)
		{
			// The ticks may arrive off the UI thread, so the player is read on the control's own
			// thread through Invoke.
			if (InvokeRequired)
				Invoke(new VEmpty(TSOnTick));
			else
				TSOnTick();
		}

		private void TSOnTick()
		{
			if (Visible)
				try
				{
					// For example, a position of 125.4 s gives 5 seconds, padded to "05", then
					// "2:05". A duration of 3599 adds " / 59:59". With no positive duration, the
					// total is left out. Any exception from the player skips this tick.
					int Seconds = (int)(MyWMVideo.Ctlcontrols.currentPosition % 60);
					string Time = Seconds.ToString();
					if (Seconds < 10) Time = "0" + Time;
					Time = (int)(MyWMVideo.Ctlcontrols.currentPosition / 60) + ":" + Time;
					if (MyWMVideo.Ctlcontrols.currentItem.duration > 0)
					{
						Seconds = (int)(MyWMVideo.Ctlcontrols.currentItem.duration % 60);
						Time += @" / " + (int)(MyWMVideo.Ctlcontrols.currentItem.duration / 60) + ":";
						if (Seconds < 10) Time += "0";
						Time += Seconds;
					}
						
					if (OnTime != null) OnTime(this, Time);
				}
				catch { }
		}


		private void MyVideo_MediaError(object sender, _WMPOCXEvents_MediaErrorEvent e)
		{
			if (Playing)
			{
				// The error is logged only after playback has begun.
				Errors.AddError("Windows Media", "General Error " + e.pMediaObject + " while playing '" + Path.GetFileName(MyFilename) + "'.", true);
				try { Playing = false; }
				catch { }
				if (OnEnded != null) OnEnded(this, null);
			}
		}

		private void MyVideo_ErrorEvent(object sender, System.EventArgs e)
		{
			// Unlike MediaError, this logs and raises OnEnded whether or not playback has begun.
			Errors.AddError("Windows Media", "Media Error while playing '" + Path.GetFileName(MyFilename) + "'.", true);

			if (Playing)
			{
				try { Playing = false; }
				catch { }
			}
			if (OnEnded != null) OnEnded(this, null);
		}

		private void MyVideo_PlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
		{
			Console.WriteLine("New State = " + e.newState + " " + MyWMVideo.Ctlcontrols.currentPosition);
			// Player states: 1 is Stopped, 2 Paused, 3 Playing, 10 Ready. A stop after playback
			// began means the media ended. Playing stays true until the next Play call.
			if (e.newState == 1 && Playing)
			{
				Console.WriteLine("Playstate done");
				if (OnEnded != null) OnEnded(this, null);
			}
			else
			{
				// Every other change calls play() again, except Ready before playback and Paused.
				// This includes Stopped before Playing was set.
				if (e.newState == 10 && Playing == false) return;
				if (e.newState == 2) return;

				MyWMVideo.Ctlcontrols.play();
			}
			// Setting Playing here arms the end and media-error handling for this item.
			if (e.newState == 3 && MyFilename != null)
			{
				Playing = true;
			}
		}

		public bool IsLoaded { get { return Loaded; } }

		DateTime StartPlay;
		public void Play(string Filename, bool NewIsUrl)
		{
			Console.WriteLine("Play " + Filename);
			IsUrl = NewIsUrl;
			MyFilename = Filename;
			if (Loaded == false)
			{
				Errors.AddError("Windows Media", "Media Player unavailable.", true);
				if (OnEnded != null) OnEnded(this, null);
				return;
			}
			// Playing is cleared so the previous item's state cannot trigger OnEnded. Assigning
			// URL only starts loading; playback is detected in the state-change handler.
			Playing = false;
			if (NewIsUrl || File.Exists(Filename))
			{
				MyWMVideo.URL = Filename;
				StartPlay = DateTime.Now;
			}
			else
			{
				Errors.AddError("Windows Media", "File not found '" + Path.GetFileName(Filename) + "'.", true);
				// OnEnded runs synchronously, so the caller's handler finishes before Play
				// returns.
				if (OnEnded != null) OnEnded(this, null);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Resizing is skipped when the player could not be created.
			if (Loaded) MyWMVideo.Size = ClientSize;
			base.OnResize(e);
		}

		public void Pause()
		{
			try
			{
				Console.WriteLine("Pause");
				 MyWMVideo.Ctlcontrols.pause();
			}
			catch { }
		}


		public void Play()
		{
			try
			{
				Console.WriteLine("Resume");
				
			    MyWMVideo.Ctlcontrols.play();
			}
			catch { }
		}

		public void Restart()
		{
			try
			{
				Console.WriteLine("Restart");
			    MyWMVideo.Ctlcontrols.currentPosition = 0;
			    MyWMVideo.Ctlcontrols.play();
            }
			catch { }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Timers.OnSecond -= new SimpleEventHandler(Timers_OnSecond);
			}
			base.Dispose(disposing);
		}

		public void Stop()
		{
			try
			{
				Console.WriteLine("Stop");
			    // If playback had begun, the Stopped state that follows raises OnEnded through the
			    // state-change handler.
			    MyWMVideo.Ctlcontrols.stop();
			}
			catch { }
		}

	}
}
