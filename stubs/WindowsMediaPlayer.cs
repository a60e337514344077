// Stands in for Windows Media Player's ActiveX control (AxWindowsMediaPlayer and its event classes),
// compiled into the kiosk library beside the control's event handlers (Players/wmpocx.cs),
// which Mono can't host. It decodes nothing: setting URL moves it through the player's play states
// (3 playing, 2 paused, 1 stopped), the position runs in real time while playing,
// and a medium that can't be opened is reported through MediaError and ErrorEvent.
// A file's length is read with TagLibSharp; when the position reaches it the clip ends (state 1).
// A file TagLib can't read, or a web stream, has no length and plays until stopped.
using System;
using System.Net;
using System.Windows.Forms;
using Teltevex.KioskLibrary.Players;

namespace WMPLib
{
	/// <summary>
	/// The player control (a stand-in): only the members its host calls.
	/// </summary>
	public class AxWindowsMediaPlayer : Control
	{
		/// <summary>Whether a right click shows the player's menu (kept, nothing shows).</summary>
		public bool enableContextMenu = true;
		/// <summary>Whether the picture fills the control (kept, nothing is drawn).</summary>
		public bool stretchToFit = false;
		/// <summary>Which controls the player shows (kept, none are shown).</summary>
		public string uiMode = "full";
		/// <summary>Play state changes.</summary>
		public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
		/// <summary>A medium that can't be opened.</summary>
		public event _WMPOCXEvents_MediaErrorEventHandler MediaError;
		/// <summary>Network buffering (never raised: nothing is streamed).</summary>
		public event _WMPOCXEvents_BufferingEventHandler Buffering;
		/// <summary>The player failed.</summary>
		public event EventHandler ErrorEvent;
		/// <summary>Play, pause, stop and the position.</summary>
		public readonly WMPControls Ctlcontrols;
		private string MyURL = null;

		/// <summary>A player with no medium.</summary>
		public AxWindowsMediaPlayer()
		{
			Ctlcontrols = new WMPControls(this);
		}

		/// <summary>
		/// Creates the control.
		/// </summary>
		public void Create()
		{
			CreateControl();
		}

		/// <summary>
		/// The medium; setting it opens it and starts playing from the start.
		/// </summary>
		public string URL
		{
			get { return MyURL; }
			set
			{
				MyURL = value;
				try
				{
					using (TagLib.File Media = TagLib.File.Create(value)) Ctlcontrols.currentItem.duration = Media.Properties.Duration.TotalSeconds;
				}
				catch
				{
					Ctlcontrols.currentItem.duration = 0;
				}
				Ctlcontrols.currentPosition = 0;
				try
				{
					WebRequest.Create(value).GetResponse().Close();
				}
				catch
				{
					MyURL = null;
					if (MediaError != null) MediaError(this, new _WMPOCXEvents_MediaErrorEvent(value));
					if (ErrorEvent != null) ErrorEvent(this, EventArgs.Empty);
					return;
				}
				Ctlcontrols.play();
			}
		}

		internal void RaisePlayStateChange(int NewState)
		{
			if (PlayStateChange != null) PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent(NewState));
		}
	}

	/// <summary>
	/// The player's controls; the position advances in real time while playing.
	/// </summary>
	public class WMPControls
	{
		private AxWindowsMediaPlayer MyPlayer;
		private int MyState = 0;
		private double MyPosition = 0;
		private DateTime MyStart = DateTime.Now;
		private Timer MyEnd = new Timer();
		/// <summary>The medium playing; its duration is the file's length, 0 when unknown.</summary>
		public readonly WMPMedia currentItem = new WMPMedia();

		internal WMPControls(AxWindowsMediaPlayer NewPlayer)
		{
			MyPlayer = NewPlayer;
			MyEnd.Tick += delegate { stop(); };
		}

		/// <summary>
		/// Sets the end of the clip to come when the position reaches its length while playing.
		/// </summary>
		private void TimeEnd()
		{
			MyEnd.Stop();
			if (MyState != 3 || currentItem.duration <= 0) return;
			MyEnd.Interval = Math.Max(1, (int)((currentItem.duration - currentPosition) * 1000));
			MyEnd.Start();
		}

		/// <summary>
		/// Seconds from the start of the medium.
		/// </summary>
		public double currentPosition
		{
			get { return MyPosition + (MyState == 3 ? (DateTime.Now - MyStart).TotalSeconds : 0); }
			set { MyPosition = value; MyStart = DateTime.Now; TimeEnd(); }
		}

		private void SetState(int NewState)
		{
			MyState = NewState;
			TimeEnd();
			MyPlayer.RaisePlayStateChange(NewState);
		}

		/// <summary>Plays from the position (state 3).</summary>
		public void play()
		{
			if (MyPlayer.URL != null && MyState != 3)
			{
				MyStart = DateTime.Now;
				SetState(3);
			}
		}

		/// <summary>Holds the position (state 2).</summary>
		public void pause()
		{
			if (MyState == 3)
			{
				MyPosition = currentPosition;
				SetState(2);
			}
		}

		/// <summary>Stops and goes back to the start (state 1).</summary>
		public void stop()
		{
			if (MyState == 3 || MyState == 2)
			{
				MyPosition = 0;
				SetState(1);
			}
		}
	}

	/// <summary>
	/// A medium of the player.
	/// </summary>
	public class WMPMedia
	{
		/// <summary>Length in seconds, 0 when unknown.</summary>
		public double duration = 0;
	}
}

namespace Teltevex.KioskLibrary.Players
{
	/// <summary>
	/// The player's new play state (1 stopped, 2 paused, 3 playing).
	/// </summary>
	public class _WMPOCXEvents_PlayStateChangeEvent
	{
		/// <summary>The new state.</summary>
		public int newState;
		/// <summary>The event of the new state.</summary>
		public _WMPOCXEvents_PlayStateChangeEvent(int NewState) { newState = NewState; }
	}

	/// <summary>
	/// The medium that could not be played.
	/// </summary>
	public class _WMPOCXEvents_MediaErrorEvent
	{
		/// <summary>The medium (its address).</summary>
		public object pMediaObject;
		/// <summary>The event of the medium.</summary>
		public _WMPOCXEvents_MediaErrorEvent(object NewMediaObject) { pMediaObject = NewMediaObject; }
	}

	// The control's other events carry nothing here.
	public class _WMPOCXEvents_CdromBurnMediaErrorEvent { }
	public class _WMPOCXEvents_CdromRipMediaErrorEvent { }
	public class _WMPOCXEvents_AudioLanguageChangeEvent { }
	public class _WMPOCXEvents_BufferingEvent { }
	public class _WMPOCXEvents_CdromBurnErrorEvent { }
	public class _WMPOCXEvents_CdromBurnStateChangeEvent { }
	public class _WMPOCXEvents_CdromMediaChangeEvent { }
	public class _WMPOCXEvents_CdromRipStateChangeEvent { }
	public class _WMPOCXEvents_ClickEvent { }
	public class _WMPOCXEvents_CreatePartnershipCompleteEvent { }
	public class _WMPOCXEvents_CurrentItemChangeEvent { }
	public class _WMPOCXEvents_CurrentMediaItemAvailableEvent { }
	public class _WMPOCXEvents_CurrentPlaylistChangeEvent { }
	public class _WMPOCXEvents_CurrentPlaylistItemAvailableEvent { }
	public class _WMPOCXEvents_DeviceConnectEvent { }
	public class _WMPOCXEvents_DeviceDisconnectEvent { }
	public class _WMPOCXEvents_DeviceStatusChangeEvent { }
	public class _WMPOCXEvents_DeviceSyncErrorEvent { }
	public class _WMPOCXEvents_DeviceSyncStateChangeEvent { }
	public class _WMPOCXEvents_DisconnectEvent { }
	public class _WMPOCXEvents_DomainChangeEvent { }
	public class _WMPOCXEvents_DoubleClickEvent { }
	public class _WMPOCXEvents_DurationUnitChangeEvent { }
	public class _WMPOCXEvents_EndOfStreamEvent { }
	public class _WMPOCXEvents_ErrorEvent { }
	public class _WMPOCXEvents_FolderScanStateChangeEvent { }
	public class _WMPOCXEvents_KeyDownEvent { }
	public class _WMPOCXEvents_KeyPressEvent { }
	public class _WMPOCXEvents_KeyUpEvent { }
	public class _WMPOCXEvents_LibraryConnectEvent { }
	public class _WMPOCXEvents_LibraryDisconnectEvent { }
	public class _WMPOCXEvents_MarkerHitEvent { }
	public class _WMPOCXEvents_MediaChangeEvent { }
	public class _WMPOCXEvents_MediaCollectionAttributeStringAddedEvent { }
	public class _WMPOCXEvents_MediaCollectionAttributeStringChangedEvent { }
	public class _WMPOCXEvents_MediaCollectionAttributeStringRemovedEvent { }
	public class _WMPOCXEvents_MediaCollectionMediaAddedEvent { }
	public class _WMPOCXEvents_MediaCollectionMediaRemovedEvent { }
	public class _WMPOCXEvents_ModeChangeEvent { }
	public class _WMPOCXEvents_MouseDownEvent { }
	public class _WMPOCXEvents_MouseMoveEvent { }
	public class _WMPOCXEvents_MouseUpEvent { }
	public class _WMPOCXEvents_NewStreamEvent { }
	public class _WMPOCXEvents_OpenPlaylistSwitchEvent { }
	public class _WMPOCXEvents_OpenStateChangeEvent { }
	public class _WMPOCXEvents_PlaylistChangeEvent { }
	public class _WMPOCXEvents_PlaylistCollectionPlaylistAddedEvent { }
	public class _WMPOCXEvents_PlaylistCollectionPlaylistRemovedEvent { }
	public class _WMPOCXEvents_PlaylistCollectionPlaylistSetAsDeletedEvent { }
	public class _WMPOCXEvents_PositionChangeEvent { }
	public class _WMPOCXEvents_ScriptCommandEvent { }
	public class _WMPOCXEvents_StringCollectionChangeEvent { }
	public class _WMPOCXEvents_WarningEvent { }
}
