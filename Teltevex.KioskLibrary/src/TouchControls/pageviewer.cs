/*
 * Shows kiosk pages on a touch screen: it loads or is handed an XML page, turns its child nodes
 * into element objects, and paints them in a vertically scrollable area that drifts and bounces
 * after a finger drag. Navigation runs Navigate, then IsCustomUrl for command URLs, then SetPage
 * or SetXMLPage. These snapshot the screen into PageImage, show a loading overlay, and parse the
 * root: "kiosk" fills Elements and is recorded in history; "print" fills PrintElements and goes to
 * the default printer. OnResize then measures and lays out. MyPageType decides what OnPaint draws
 * and whether key and mouse input reach elements or only dismiss an overlay. A shared
 * tenth-of-a-second timer drives scroll momentum, a thread-pool timer polls the print spooler, and
 * video pages hand playback to an embedded player.
 */
using System;
using System.Threading;
using System.Linq;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.TouchGUI;
using Teltevex.Client.User;
using Teltevex.KioskLibrary.Players;

namespace Teltevex.KioskLibrary.TouchControls {
	/// <summary>
	/// Uses RenderContainer's AddRenderControl, RenderControls and InnerBounds for the scroll tips
	/// and video bar, which are painted over the page rather than added as child controls.
	/// </summary>
	public class PageViewer : Teltevex.Client.TouchGUI.RenderContainer {
		/// <summary>
		/// Selects the branch OnPaint draws and how input is routed. Nothing is the state right
		/// after Clear, and OnPaint has no case for it, so only the background of the control
		/// shows.
		/// </summary>
		private PageTypes MyPageType = PageTypes.Nothing;

		//Elements (text etc) that will show all the time
		private ArrayList Elements = new ArrayList();

		//Elements (text etc) that will show when being printed
		private ArrayList PrintElements = new ArrayList();

		/// <summary>
		/// Content height in pixels set by OnResize: the sum of element heights plus two margins,
		/// plus one bar height when Text is set. The scroll range for RenderTop is 0 down to
		/// -(TotalHeight - Height).
		/// </summary>
		private int TotalHeight = 0;

		/// <summary>
		/// True only while a press that hit no element is held on a page taller than the control;
		/// it switches the timer from spring-back to hard clamping.
		/// </summary>
		private bool Grabbed = false;
		/// <summary>
		/// Pointer Y at the previous mouse event, so each move adds only the distance since then.
		/// </summary>
		private int GrabY = 0;
		/// <summary>
		/// Scroll velocity in pixels per tenth of a second, added to RenderTop on each timer tick;
		/// the timer does nothing while it is exactly 0.
		/// </summary>
		private float GrabMove = 0;
		/// <summary>
		/// Vertical scroll offset: 0 shows the top, negative values move content up. It may briefly
		/// leave the range while springing back after release.
		/// </summary>
		private float RenderTop = 0;
		/// <summary>
		/// Hint arrows shown by StartScrollAlert at the right edge when content lies below (down
		/// tip) or above (up tip) the visible area.
		/// </summary>
		private Tip MyTipDown = new Tip();
		private Tip MyTipUp = new Tip();

		private bool MyShowKeyboard = false;
		private bool MySingleLine = true;
		private Bitmap Alert;

		/// <summary>
		/// The element returned by an element's OnMouseDown, kept so the same element receives
		/// OnMouseUp; null when the press started on no element.
		/// </summary>
		private IMouseElement CurrentMouseElement = null;
		private History MyHistory = new History();
		private VideoBar MyVideoBar = new VideoBar();
		private WMPHolder MediaPlayer = new WMPHolder();

		private Uri MyUrl = null;

		/// <summary>
		/// Form values keyed by input name. SetInputValue stores strings, NavigateInput may store
		/// any object, and GetVariableXml serialises all of them with a type tag.
		/// </summary>
		private Hashtable MyInputValues = new Hashtable();
		private string MyAlertMessage = null;
		private Bitmap MyAlertIcon = null;
		private Bitmap MyPrintIcon = null;
		private Bitmap MyPrintErrorIcon = null;
		private KeyboardTypes MyKeyboardType = KeyboardTypes.OSK;

		/// <summary>
		/// Spooler polling timer, replaced on each RunPrintMonitor call.
		/// </summary>
		private System.Threading.Timer MyPrintTimer = null;
		/// <summary>
		/// Status text of the printer error last shown, or null after a poll without error. Print
		/// also reads it to skip printing and OnPaint to pick the printing overlay's icon and text.
		/// </summary>
		private string LastPrinterError = null;
		/// <summary>
		/// Counts timer ticks while scrolling so a drag sound plays only every fourth tick.
		/// </summary>
		private int SoundTick = 0;
		/// <summary>
		/// Screenshot of the page taken before an overlay appears, drawn faded behind the Loading,
		/// Printing and Alert overlays. It is disposed and replaced each time, and released when
		/// the page returns to Normal.
		/// </summary>
		private Bitmap PageImage = null;
		/// <summary>
		/// Index of the first print element of the next printed sheet, carried across PrintPage
		/// calls.
		/// </summary>
		private int PrintIndex = 0;

		private string MyPrintForwardUrl = null;

		/// <summary>
		/// Loads the icons from resources embedded beside the PageViewer type, subscribes to the
		/// shared timer and printer-setting events (both removed in Dispose), and adds the tips,
		/// video bar and player.
		/// </summary>
		public PageViewer() {
			Alert = new Bitmap(typeof(PageViewer), "Alert.png");
			MyPrintIcon = new Bitmap(typeof(PageViewer), "Printer.png");
			MyPrintErrorIcon = new Bitmap(typeof(PageViewer), "PrinterError.png");

			Timers.OnTenth += new SimpleEventHandler(Timers_OnTenth);
			MediaPlayer.OnEnded += new EventHandler(MediaPlayer_OnEnded);

			AddRenderControl(MyTipDown);
			MyTipDown.Text = "~ScrollMore";
			MyTipDown.Flash = true;

			AddRenderControl(MyTipUp);
			MyTipUp.Text = "~ScrollMore";
			MyTipUp.Flash = true;

			// The same symbol choice is repeated in StartScrollAlert, so later style changes take
			// effect when the tips are next shown.
			if (Style.ReversePageDragArrows) {
				MyTipDown.Symbol = Symbols.Drop;
				MyTipUp.Symbol = Symbols.Rise;
			} else {
				MyTipDown.Symbol = Symbols.Rise;
				MyTipUp.Symbol = Symbols.Drop;
			}

			MyVideoBar.Visible = false;
			MyVideoBar.OnPlay += new SimpleEventHandler(MyVideoBar_OnPlay);
			MyVideoBar.OnPause += new SimpleEventHandler(MyVideoBar_OnPause);
			MyVideoBar.OnRestart += new SimpleEventHandler(MyVideoBar_Onrestart);
			AddRenderControl(MyVideoBar);

			// The player is a real child control, unlike the tips and bar, so its own Visible flag
			// decides whether it appears.
			Controls.Add(MediaPlayer);
			MediaPlayer.OnTime += new Teltevex.Client.GUI.ThreadSafe.VObjectString(MediaPlayer_OnTime);
			MediaPlayer.Visible = false;

			// Starts spooler polling at once if printing is enabled.
			RunPrintMonitor();
			AppSettings.OnPrinterChanged += new SimpleEventHandler(AppSettings_OnPrinterChanged);
		}

		/// <summary>
		/// Returns to the previous history entry when a video finishes. The Visible check ignores
		/// an end event after navigation has already hidden the player.
		/// </summary>
		private void MediaPlayer_OnEnded(object sender, EventArgs e) {
			if (MediaPlayer.Visible) {
				GoBack();
			}
		}

		private void MediaPlayer_OnTime(object Sender, string Value) {
			MyVideoBar.Time = Value;
		}

		private void MyVideoBar_Onrestart(object Sender) {
			MediaPlayer.Restart();
		}

		private void MyVideoBar_OnPause(object Sender) {
			MediaPlayer.Pause();
		}

		private void MyVideoBar_OnPlay(object Sender) {
			MediaPlayer.Play();
		}

		#region Alert Icons
		private Bitmap PrintIcon {
			get { return MyPrintIcon; }
		}

		private Bitmap PrintErrorIcon {
			get { return MyPrintErrorIcon; }
		}
		#endregion

		private Bitmap AlertIcon {
			get { return MyAlertIcon; }
			set { MyAlertIcon = value; }
		}

		/// <summary>
		/// A changed printer setting restarts polling, or stops it if printing is now off.
		/// </summary>
		void AppSettings_OnPrinterChanged(object Sender) {
			RunPrintMonitor();
		}

		/// <summary>
		/// Always disposes the running timer first, so with AppSettings.Printer false no polling
		/// remains. The new timer first fires after 3000 ms and then every 3000 ms on a thread-pool
		/// thread.
		/// </summary>
		public void RunPrintMonitor() {
			if (MyPrintTimer != null) {
				MyPrintTimer.Dispose();
			}
			if (AppSettings.Printer) {
				MyPrintTimer = new System.Threading.Timer(new TimerCallback(OnPrintTick), null, 3000, 3000);
			}
		}

		/// <summary>
		/// Each tick with an error clears the spooler queue. A given error text is shown once:
		/// LastPrinterError is stored only while the control is Visible, so a hidden viewer logs
		/// the same error on every tick until it becomes visible.
		/// </summary>
		private void OnPrintTick(object State) {
			SpooleInfo Info = Spooler.GetStatus();
			if (Info.IsError) {
				if (Info.StatusText != LastPrinterError) {
					Console.WriteLine("Error: " + Info.IsError + " PrinterStatusError: " + Info.StatusText);
					if (Visible) {
						LastPrinterError = Info.StatusText;
						ShowPrinterError();
					}
				}
				Spooler.Clear(true);
			} else {
				LastPrinterError = null;
			}
		}

		public bool ShowKeyboard {
			get { return MyShowKeyboard; }
			set { MyShowKeyboard = value; }
		}

		public bool ShowSingleLine {
			get { return MySingleLine; }
			set { MySingleLine = value; }
		}

		/// <summary>
		/// Momentum step, run ten times a second and only while GrabMove is non-zero. It plays drag
		/// sounds, decays the velocity, moves RenderTop, then clamps or springs it back into range
		/// and repaints.
		/// </summary>
		void Timers_OnTenth(object Sender) {
			if (GrabMove != 0) {
				SoundTick++;
				// Loudness follows speed: below 5 pixels per tick nothing plays, below 30 level 1,
				// below 55 level 2, otherwise level 3.
				if (SoundTick == 4) {
					SoundTick = 0;
					if (GrabMove > -5 && GrabMove < 5) {
					} else if (GrabMove > -30 && GrabMove < 30) {
						Sounds.Play(SoundEvents.DragLevel1);
					} else if (GrabMove > -55 && GrabMove < 55) {
						Sounds.Play(SoundEvents.DragLevel2);
					} else {
						Sounds.Play(SoundEvents.DragLevel3);
					}
				}

				// Friction factor 0.6 + 0.38 × (100 − friction)/100. With PageDragFriction 50 it
				// is 0.79, so a speed of 20 becomes 15.8. At 0 it is 0.98 and at 100 it is 0.6, so
				// within 0–100 speed always decays.
				GrabMove *= 0.6f + 0.38f * ((100 - Style.PageDragFriction) / 100f);

				// Past either end an extra factor 0.3 + 0.68 × bounce/100 applies: bounce 0 gives
				// 0.3, damping overshoot strongly, and bounce 100 gives 0.98.
				if (RenderTop > 0 || RenderTop < -(TotalHeight - Height)) {
					GrabMove *= 0.3f + 0.68f * (Style.PageDragBounce / 100f);
				}


				// Speeds under 0.1 snap to 0, which ends timer work until the next drag, and the
				// tips are re-evaluated for the resting position.
				if (GrabMove < 0.1 && GrabMove > -0.1) {
					GrabMove = 0;
					if (TotalHeight > Height) {
						StartScrollAlert();
					}
				}
				RenderTop = RenderTop + GrabMove;

				//bounce

				if (Grabbed) {
					// While held, the content stops hard at each end. Once released, a spring adds
					// 20% of the overshoot per tick against the overshoot: RenderTop 50 adds −10
					// to GrabMove.
					if (RenderTop > 0) {
						RenderTop = 0;
						GrabMove = 0;
					}
					if (RenderTop < -(TotalHeight - Height)) {
						RenderTop = -(TotalHeight - Height);
						GrabMove = 0;
					}
				} else {
					if (RenderTop > 0) {
						GrabMove += RenderTop * -0.2f;
					}
					if (RenderTop < -(TotalHeight - Height)) {
						// TotalHeight − Height + RenderTop is the overshoot past the bottom, which
						// is negative. With TotalHeight 1000, Height 600 and RenderTop −450 it is
						// −50, adding +10.
						GrabMove += (TotalHeight - Height + RenderTop) * -0.2f;
					}
				}

				// The timer event may arrive on another thread, so the repaint is marshalled to
				// the UI thread. The IsDisposed check avoids invoking on a disposed control.
				if (!IsDisposed) {
					if (InvokeRequired) {
						Invoke(new MethodInvoker(Invalidate));
					} else {
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Removing with a new delegate works because delegates compare equal when target and
		/// method match.
		/// </summary>
		~PageViewer() {
			Timers.OnTenth -= new SimpleEventHandler(Timers_OnTenth);
		}

		/// <summary>
		/// Unsubscribes from both shared events and stops spooler polling, so neither callback
		/// reaches a disposed control.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				Timers.OnTenth -= new SimpleEventHandler(Timers_OnTenth);
				AppSettings.OnPrinterChanged -= new SimpleEventHandler(AppSettings_OnPrinterChanged);
				if (MyPrintTimer != null) {
					MyPrintTimer.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Resets scroll state and page type and disposes every element in both lists. Clearing
		/// Text removes the title offset in OnResize. Input values, history, Url and PageImage are
		/// left as they are.
		/// </summary>
		public void Clear() {
			MyPageType = PageTypes.Nothing;
			RenderTop = 0;
			GrabMove = 0;
			Grabbed = false;
			TotalHeight = 0;
			Text = null;
			for (int i = 0; i < Elements.Count; i++) {
				((IElement)Elements[i]).Dispose();
			}
			Elements.Clear();
			for (int i = 0; i < PrintElements.Count; i++) {
				((IElement)PrintElements[i]).Dispose();
			}
			PrintElements.Clear();
		}

		/// <summary>
		/// Clears only the print list, so loading a print page keeps the on-screen elements intact.
		/// </summary>
		public void ClearPrint() {
			for (int i = 0; i < PrintElements.Count; i++) {
				((IElement)PrintElements[i]).Dispose();
			}
			PrintElements.Clear();
		}

		public Uri Url {
			get { return MyUrl; }
		}

		public void ClearInputValue(string NewName) {
			if (MyInputValues.ContainsKey(NewName)) {
				MyInputValues.Remove(NewName);
			}
		}

		/// <summary>
		/// Returns null both for a missing name and for a name stored with a null value.
		/// </summary>
		public object GetInputValue(string NewName) {
			if (MyInputValues.ContainsKey(NewName)) {
				return MyInputValues[NewName];
			} else {
				return null;
			}
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so any old entry is removed first; a null name
		/// makes the Hashtable throw.
		/// </summary>
		public void SetInputValue(string NewName, string NewValue) {
			if (MyInputValues.ContainsKey(NewName)) {
				MyInputValues.Remove(NewName);
			}
			MyInputValues.Add(NewName, NewValue);
		}

		public void ClearInputValues() {
			MyInputValues.Clear();
		}

		/// <summary>
		/// Save variants store the value and raise OnNewValue. Get variants append name=value with
		/// '?' or '&amp;': "page.xml?a=1" becomes "page.xml?a=1&amp;name=value" after encoding.
		/// Post variants send name=value as the POST body. For Get and Post variants NewValue must
		/// be a string because of the casts.
		/// </summary>
		public void NavigateInput(string NewUrl, string NewName, object NewValue, InputMethods NewMethod) {
			if (NewMethod == InputMethods.Save || NewMethod == InputMethods.SaveGet || NewMethod == InputMethods.SavePost) {
				if (MyInputValues.ContainsKey(NewName)) {
					MyInputValues.Remove(NewName);
				}
				MyInputValues.Add(NewName, NewValue);
				if (OnNewValue != null) {
					OnNewValue.Invoke(NewName, NewValue);
				}
			}
			if (NewMethod == InputMethods.Get || NewMethod == InputMethods.SaveGet) {
				int i = NewUrl.IndexOf('?');
				if (i == -1) {
					NewUrl += "?";
				} else {
					NewUrl += "&";
				}
				NewUrl += Tools.UrlEncode(NewName) + "=" + Tools.UrlEncode((string)NewValue);
			}
			if (NewMethod == InputMethods.Post || NewMethod == InputMethods.SavePost) {
				Navigate(NewUrl, "POST", Tools.UrlEncode(NewName) + "=" + Tools.UrlEncode((string)NewValue));
			} else {
				Navigate(NewUrl);
			}
		}

		#region Events and method for Custom Navigation
		/// <summary>
		/// OnCustomError may return replacement error-page XML. OnCustomMessage receives the
		/// lower-cased "exit" URL. OnNavigationComplete receives the final URL.
		/// OnXMLNavigateRequest receives the text after "xml:". OnNewValue fires when NavigateInput
		/// saves a value.
		/// </summary>
		public event CustomErrorEventHandler OnCustomError;
		public event CustomMessageEventHandler OnCustomMessage;
		public event VString OnNavigationComplete;
		public event VString OnXMLNavigateRequest;
		public event VStringObject OnNewValue;
		#endregion

		/// <summary>
		/// The snapshot is taken before the page type changes, so it captures the page as it was.
		/// The alert stays until a mouse press or Enter.
		/// </summary>
		public void ShowAlert(Bitmap NewAlertIcon, string Message) {
			Sounds.Play(SoundEvents.Alert);
			if (PageImage != null) {
				PageImage.Dispose();
				PageImage = null;
			}
			PageImage = GetPageImage();
			MyPageType = PageTypes.Alert;
			MyAlertMessage = Message;
			AlertIcon = NewAlertIcon;
			Invalidate();
		}

		/// <summary>
		/// Called from the spooler timer thread, so it marshals to the UI thread before touching
		/// bitmaps and page state.
		/// </summary>
		public void ShowPrinterError() {
			if (InvokeRequired) {
				Invoke(new VEmpty(TSShowPrinterError));
			} else {
				TSShowPrinterError();
			}
		}

		/// <summary>
		/// Does nothing once the error has cleared. DoEvents lets pending painting finish before
		/// the snapshot is taken. The message is looked up from the error text without its first
		/// character.
		/// </summary>
		private void TSShowPrinterError() {
			if (LastPrinterError != null) {
				Sounds.Play(SoundEvents.Alert);
				Application.DoEvents();

				if (PageImage != null) {
					PageImage.Dispose();
					PageImage = null;
				}
				PageImage = GetPageImage();
				MyPageType = PageTypes.Alert;
				MyAlertMessage = Teltevex.Client.Language.Get(LastPrinterError.Substring(1));
				AlertIcon = MyPrintErrorIcon;
				Invalidate();
			}
		}

		/// <summary>
		/// Command URLs are handled here and return at once, so the three-argument overload's own
		/// check is not reached for them.
		/// </summary>
		public void Navigate(string NewUrl) {
			if (IsCustomUrl(NewUrl)) {
				return;
			}

			Navigate(NewUrl, "GET", null);
		}

		public void Navigate(string NewUrl, string NewMethod, string PostData) {
			Console.WriteLine("Navigate " + NewUrl);
			if (!String.IsNullOrEmpty(NewUrl)) {
				if (IsCustomUrl(NewUrl)) {
					return;
				}

				if (OnXMLNavigateRequest != null && NewUrl.StartsWith("xml:", true, null)) {
					OnXMLNavigateRequest.Invoke(NewUrl.Substring(4));
					return;
				}
			}


			try {
				Uri targetUri;
				if (Url == null) {
					targetUri = new Uri(NewUrl);
				} else {
					targetUri = new Uri(Url, NewUrl);
				}
				SetPage(targetUri, NewMethod, PostData);
			} catch (Exception ex) {
				Errors.AddError("Navigate", "Unable to navigate to '" + NewUrl + "'. " + ex.ToString(), false);
			}
		}

		public static Uri GetUrl(Uri PageUrl, string Src) {
			if (!String.IsNullOrEmpty(Src)) {
				try {
					Uri newFileUrl;
					if (PageUrl.Host.StartsWith("xml.")) {
						if (Src.StartsWith("content:")) {
							newFileUrl = new Uri(new Uri(AppSettings.ContentFolder), Src.Substring(8));
						} else {
							newFileUrl = new Uri(new Uri(Application.ExecutablePath), Src);
						}
					} else {
						newFileUrl = new Uri(PageUrl, Src);
					}
					return newFileUrl;
				} catch { }
			}
			return null;
		}

		/// <summary>
		/// Before the first navigation Url is null, so this returns null.
		/// </summary>
		public Uri GetUrl(string Src) {
			return GetUrl(Url, Src);
		}

		/// <summary>
		/// Resolves the video address like Navigate does and logs, rather than throws, on a
		/// malformed URL.
		/// </summary>
		public void NavigateVideo(string NewUrl, string NewText) {
			try {
				Uri targetUri;
				if (Url == null) {
					targetUri = new Uri(NewUrl);
				} else {
					targetUri = new Uri(Url, NewUrl);
				}
				SetVideo(targetUri, NewText);
			} catch (Exception ex) {
				Errors.AddError("Navigate", "Unable to navigate to '" + NewUrl + "'. " + ex.ToString(), false);
			}
		}

		/// <summary>
		/// MyUrl is set before Clear, which leaves it untouched. History stores a null source,
		/// which GoBack takes to mean a video. Local files are played by path and other URLs by
		/// full string. OnResize places the bar and player before the completion event fires.
		/// </summary>
		public void SetVideo(Uri NewUrl, string NewText) {
			MyUrl = NewUrl;
			Clear();
			MyPageType = PageTypes.Video;
			MyTipUp.Hide();
			MyTipDown.Hide();
			MyVideoBar.Clear();
			MyVideoBar.Text = NewText;
			MyVideoBar.Visible = true;
			MediaPlayer.Visible = true;
			MyHistory.AddPage(NewUrl, null);
			try {
				if (NewUrl.IsFile) {
					MediaPlayer.Play(NewUrl.LocalPath, false);
				} else {
					MediaPlayer.Play(NewUrl.ToString(), true);
				}

			} catch (Exception ex) {
				Errors.AddError("Video", "Unable to show '" + NewUrl + "'. " + ex.ToString(), false);
			}
			OnResize(null);
			if (OnNavigationComplete != null) {
				OnNavigationComplete.Invoke(Url.ToString());
			}
		}

		/// <summary>
		/// Paints the control into an offscreen bitmap by calling OnPaint directly, so the image
		/// shows whatever MyPageType currently draws; callers take it before switching type. The
		/// lock uses the type, so snapshots are serialised across all viewers. A zero Width or
		/// Height makes the Bitmap constructor throw.
		/// </summary>
		private Bitmap GetPageImage() {
			Bitmap Result = null;
			lock (typeof(PageViewer)) {
				Result = new Bitmap(Width, Height);
				Graphics g = Graphics.FromImage(Result);
				PaintEventArgs e = new PaintEventArgs(g, new Rectangle(0, 0, Width, Height));
				OnPaint(e);
				g.Dispose();
			}
			return Result;
		}

		public KeyboardTypes KeyboardType {
			get { return MyKeyboardType; }
			set { MyKeyboardType = value; }
		}

		/// <summary>
		/// The text before the first colon, lower-cased, is the command; with no colon the whole
		/// URL is, as in "quit". Returning true tells the caller to stop navigating, and unknown
		/// schemes such as "http" return false.
		/// </summary>
		private bool IsCustomUrl(string NewUrl) {
			if (!string.IsNullOrEmpty(NewUrl)) {
				string CustomUrl = NewUrl.ToLower();
				int i = CustomUrl.IndexOf(':');
				if (i > -1) {
					CustomUrl = CustomUrl.Substring(0, i);
				}
				string param = null;
				switch (CustomUrl) {
					// Only raises OnCustomMessage; the application keeps running.
					case "exit":
						if (OnCustomMessage != null) {
							OnCustomMessage.Invoke(NewUrl.ToLower());
						}
						return true;
					case "quit":
						Application.Exit();
						return true;
					// The parameter keeps its original case and is resolved against the
					// executable: "quitandopen:tools/setup.exe" starts tools\setup.exe beside the
					// program. The application exits even if starting the process failed.
					case "quitandopen":
						if (i > -1) {
							param = NewUrl.Substring(i + 1);
						}
						if (!String.IsNullOrEmpty(param)) {
							try {
								Uri appDirectory = new Uri(Application.ExecutablePath);
								Uri FileWithParams = new Uri(appDirectory, param);
								ProcessStartInfo si = new ProcessStartInfo(FileWithParams.LocalPath);
								Process p = Process.Start(si);
							} catch (Exception ex) {
								Teltevex.Client.User.Errors.AddError("Quit and Open", ex.Message, true);
							}
						}
						Application.Exit();
						return true;
					// Like quitandopen but keeps the application running; without a parameter
					// nothing starts.
					case "open":
						if (i > -1) {
							param = NewUrl.Substring(i + 1);
						}
						if (!String.IsNullOrEmpty(param)) {
							try {
								Uri appDirectory = new Uri(Application.ExecutablePath);
								Uri FileWithParams = new Uri(appDirectory, param);
								ProcessStartInfo si = new ProcessStartInfo(FileWithParams.LocalPath);
								Process p = Process.Start(si);
							} catch (Exception ex) {
								Teltevex.Client.User.Errors.AddError("Open", ex.Message, true);
							}
						}
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Parses NewUrl as an absolute URI with no base, so relative links throw
		/// UriFormatException here. Null or empty input is ignored.
		/// </summary>
		public void SetPage(string NewUrl) {
			if (IsCustomUrl(NewUrl)) return;

			if (!String.IsNullOrEmpty(NewUrl)) {
				SetPage(new Uri(NewUrl), "GET", null);
			}
		}

		/// <summary>
		/// Shows the spinner over a snapshot and pumps messages so it paints before the caller
		/// blocks. It leaves the type at Loading, so a following SetXMLPage keeps this snapshot
		/// instead of capturing the spinner.
		/// </summary>
		public void ShowLoading() {
			ShowKeyboard = false;
			MyTipUp.Hide();
			MyTipDown.Hide();
			if (PageImage != null) {
				PageImage.Dispose();
				PageImage = null;
			}
			PageImage = GetPageImage();
			MyPageType = PageTypes.Loading;
			Invalidate();
			Application.DoEvents();
		}

		public void SetXMLPage(string UrlName, string NewXML) {
			ShowKeyboard = false;
			MyTipUp.Hide();
			MyTipDown.Hide();
			// If ShowLoading already ran, the existing snapshot of the real page is kept rather
			// than replaced by one of the spinner.
			if (MyPageType != PageTypes.Loading) {
				if (PageImage != null) {
					PageImage.Dispose();
					PageImage = null;
				}
				PageImage = GetPageImage();
			}
			MyVideoBar.Visible = false;
			MediaPlayer.Visible = false;
			MediaPlayer.Stop();
			MyUrl = new Uri("http://xml." + UrlName);

			MyPageType = PageTypes.Loading;
			Invalidate();
			bool IsPrint = false;
			string XML = null;
			try {
				XmlDocument doc = new XmlDocument();
				// With no resolver, DTDs and external entities in the page are not fetched.
				doc.XmlResolver = null;
				XML = NewXML;
				doc.LoadXml(XML);
				switch (doc.DocumentElement.Name.ToLower()) {
					case "kiosk":
						// Clear resets the type to Nothing, so Loading is set again to keep the
						// spinner until layout finishes.
						Clear();
						MyPageType = PageTypes.Loading;
						LoadElements(doc.DocumentElement, Elements, this, true);
						break;
					// The Printing overlay is painted via DoEvents before the blocking print. The
					// on-screen elements stay, and the page is not recorded in history.
					case "print":
						ClearPrint();
						MyPageType = PageTypes.Printing;
						Invalidate();
						Application.DoEvents();
						LoadPrintElements(doc.DocumentElement, PrintElements, this, true);
						Print();
						IsPrint = true;
						break;
					default:
						throw new Exception("The xml root element is unknown. It should be 'kiosk' or 'print'.");
				}
			} catch (Exception ex) {
				// Any failure shows a generated error page through a nested SetXMLPage call and
				// logs the message; the remaining steps of this call are skipped.
				Clear();
				MyPageType = PageTypes.Normal;
				SetXMLPage(Url.ToString(), CreateCustomError(Teltevex.Client.Language.Get("PageError"), Teltevex.Client.Language.Get("PageInvalid"), null));
				Errors.AddError("Kiosk Page", ex.Message, true);
				return;
			}
			if (!IsPrint) {
				MyHistory.AddPage(new Uri("http://xml." + UrlName), XML);
			}
			MyPageType = PageTypes.Normal;
			OnResize(null);
			if (OnNavigationComplete != null) {
				OnNavigationComplete.Invoke("http://xml." + UrlName);
			}
			// The snapshot is only needed while an overlay shows, so it is released once the page
			// is Normal.
			if (PageImage != null) {
				PageImage.Dispose();
				PageImage = null;
			}
		}

		/// <summary>
		/// A subscribed handler may supply the page. A null or empty result, or no handler, falls
		/// back to built-in markup with XML-encoded title, warning and optional extra text. Any
		/// exception yields an empty "&lt;kiosk /&gt;" page.
		/// </summary>
		private string CreateCustomError(string NewTitle, string NewMessage, string Extra) {
			try {
				string Result = null;
				if (OnCustomError != null) {
					Result = OnCustomError(NewTitle, NewMessage);
				}
				if (OnCustomError == null || String.IsNullOrEmpty(Result)) {
					StringBuilder sb = new StringBuilder();
					sb.Append("<kiosk>");
					sb.Append("<title fontsize=\"large\">" + Tools.XmlEncode(NewTitle) + "</title>");
					sb.Append("<br /><br />");
					sb.Append("<warning>" + Tools.XmlEncode(NewMessage) + "</warning>");
					if (!String.IsNullOrEmpty(Extra)) {
						sb.Append("<br /><br />");
						sb.Append("<text>" + Tools.XmlEncode(Extra) + "</text>");
					}
					sb.Append("</kiosk>");
					Result = sb.ToString();
				}
				return Result;
			} catch {
				return "<kiosk />";
			}
		}

		/// <summary>
		/// With a printer error pending, nothing is printed: the Printing overlay, which then shows
		/// the error, stays up for three seconds. Otherwise elements are measured with screen
		/// graphics at the page size less 4% margins: printable width 800 gives m = 32 and w = 800
		/// − 1 − 64 = 735 hundredths of an inch.
		/// </summary>
		private void Print() {
			Console.WriteLine("Start Print");
			if (LastPrinterError != null) {
				Invalidate();
				Application.DoEvents();
				Thread.Sleep(3000);
			} else {
				if (PrintElements.Count > 0) {
					PrintIndex = 0;
					PrintDocument doc = new PrintDocument();
					doc.PrintController = new StandardPrintController();
					RectangleF r = doc.DefaultPageSettings.PrintableArea;
					// Mono gives no printable area; its page Bounds leave out the margins, as the print event's MarginBounds do.
					if (r.IsEmpty) {
						r = doc.DefaultPageSettings.Bounds;
					}
					int m = (int)(r.Width * 0.04f);
					int w = (int)Math.Round(r.Width) - 1 - m - m;
					int h = (int)Math.Round(r.Height) - 1 - m - m;
					Graphics g = CreateGraphics();
					Console.WriteLine("Print");
					IElement e = null;
					for (int i = 0; i < PrintElements.Count; i++) {
						e = (IElement)PrintElements[i];
						e.Measure(g, w, h, true);
					}
					g.Dispose();
					doc.DocumentName = "Teltevex : Kiosk Printout";
					doc.PrintPage += new PrintPageEventHandler(Doc_PrintPage);
					doc.Print();
				}
			}
			Console.WriteLine("Done Print");
			// The forward URL resolves against the print page's own Url, then loads as an absolute
			// address.
			if (PrintForwardUrl != null) {
				SetPage(GetUrl(PrintForwardUrl).ToString());
			}
		}

		/// <summary>
		/// Called once per sheet until HasMorePages stays false. The 0.72 scale turns hundredths of
		/// an inch into points, since one hundredth of an inch is 0.72 points.
		/// </summary>
		private void Doc_PrintPage(object sender, PrintPageEventArgs e) {
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

			// Mono places text in points whatever the page unit: points scaled to hundredths of an inch put text, lines and pictures alike.
			e.Graphics.PageUnit = GraphicsUnit.Point;
			e.Graphics.ResetTransform();
			e.Graphics.ScaleTransform(0.72f, 0.72f);
			RectangleF r = e.PageSettings.PrintableArea;
			if (r.IsEmpty) {
				r = e.MarginBounds;
			}
			// Margin is 4% of the width: with r.Top 0, Height 1100 and Width 850, m = 34, content
			// starts at y 34 and must end by 1066.
			int m = (int)(r.Width * 0.04f);
			float y = r.Top + m;
			float w = r.Width - 1 - m - m;
			IElement element = null;
			Size size;
			Rectangle viewArea = new Rectangle((int)Math.Round(r.Left), (int)Math.Round(r.Top), (int)Math.Round(w), (int)Math.Round(r.Height));
			for (int i = PrintIndex; i < PrintElements.Count; i++) {
				element = (IElement)PrintElements[i];
				DateTime start = DateTime.Now;
				size = element.Size;
				// An element that would cross the bottom margin starts the next sheet, unless it
				// is the first on this sheet. That element always prints, so a very tall element
				// cannot cause endless empty pages.
				if (i > PrintIndex && (y + size.Height) > (r.Bottom - m)) {
					PrintIndex = i;
					e.HasMorePages = true;
					return;
				}
				// Elements are placed by their horizontal centre, so x is the middle of the
				// content width.
				element.Render(e.Graphics, viewArea, (int)Math.Round(r.Left + w / 2), (int)Math.Round(y), (int)w, true);
				y = y + size.Height;
			}
		}

		public void ShowExceptionPage(Exception err, bool IncludeMessage) {
			string xml = null;
			if (IncludeMessage) {
				xml = CreateCustomError(Teltevex.Client.Language.Get("PageError"), Teltevex.Client.Language.Get("PageInvalid"), err.Message);
			} else {
				xml = CreateCustomError(Teltevex.Client.Language.Get("PageError"), Teltevex.Client.Language.Get("PageInvalid"), null);
			}
			SetXMLPage("Error", xml);
		}

		/// <summary>
		/// Takes the snapshot and shows the spinner before the blocking download, so the overlay
		/// covers the old page during the wait.
		/// </summary>
		public void SetPage(Uri Url, string Method, string PostData) {
			ShowKeyboard = false;
			MyTipUp.Hide();
			MyTipDown.Hide();
			if (PageImage != null) {
				PageImage.Dispose();
				PageImage = null;
			}
			PageImage = GetPageImage();
			MyVideoBar.Visible = false;
			MediaPlayer.Visible = false;
			MediaPlayer.Stop();
			MyUrl = Url;

			MyPageType = PageTypes.Loading;
			Invalidate();
			string XML = null;
			bool IsPrint = false;
			try {
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				// The page is fetched with the given method and POST data. Only the resulting XML
				// goes to history, so GoBack re-parses it rather than downloading or posting
				// again.
				XML = Tools.DownloadText(Url.ToString(), Method, PostData, false);
				doc.LoadXml(XML);
				switch (doc.DocumentElement.Name.ToLower()) {
					case "kiosk":
						Clear();
						MyPageType = PageTypes.Loading;
						LoadElements(doc.DocumentElement, Elements, this, true);
						break;
					case "print":
						ClearPrint();
						MyPageType = PageTypes.Printing;
						Invalidate();
						Application.DoEvents();
						LoadPrintElements(doc.DocumentElement, PrintElements, this, true);
						Print();
						IsPrint = true;
						break;
					default:
						throw new Exception("The xml root element is unknown. It should be 'kiosk' or 'print'.");
				}
			} catch (Exception ex) {
				// Failure handling matches SetXMLPage: an error page is shown and the message
				// logged.
				Clear();
				MyPageType = PageTypes.Normal;
				SetXMLPage(Url.ToString(), CreateCustomError(Teltevex.Client.Language.Get("PageError"), Teltevex.Client.Language.Get("PageInvalid"), null));
				Errors.AddError("Kiosk Page", ex.Message, true);
				return;
			}
			if (!IsPrint) {
				MyHistory.AddPage(Url, XML);
			}
			MyPageType = PageTypes.Normal;
			OnResize(null);
			if (OnNavigationComplete != null) {
				OnNavigationComplete.Invoke(Url.ToString());
			}
			if (PageImage != null) {
				PageImage.Dispose();
				PageImage = null;
			}
		}

		/// <summary>
		/// Elements implementing IHistoryElement are offered the back step first; the first one
		/// returning true handles it and the page stays. Otherwise video stops and the previous
		/// history entry is shown.
		/// </summary>
		public void GoBack() {
			for (int i = 0; i < Elements.Count; i++) {
				if (Elements[i] is IHistoryElement) {
					if (((IHistoryElement)Elements[i]).GoBack()) {
						return;
					}
				}
			}
			// Unlike SetPage there is no snapshot or spinner, because the stored source is parsed
			// from memory.
			MyVideoBar.Visible = false;
			MediaPlayer.Visible = false;
			MediaPlayer.Stop();
			HistoryItem Item = MyHistory.GoBack();
			MyUrl = Item.Url;
			Clear();
			MyPageType = PageTypes.Normal;
			MyTipUp.Hide();
			MyTipDown.Hide();
			string xml = Item.Source;
			// A video keeps no page source: it is played again.
			if (xml == null) {
				SetVideo(Item.Url, null);
				return;
			}
			try {
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(xml);
				// Only "kiosk" roots are accepted, since print pages are never recorded in
				// history.
				if (doc.DocumentElement.Name.ToLower() == "kiosk") {
					LoadElements(doc.DocumentElement, Elements, this, true);
				} else {
					throw new Exception("The xml root element is not 'kiosk'.");
				}
			} catch (Exception ex) {
				Clear();
				MyPageType = PageTypes.Normal;
				SetXMLPage(Url.ToString(), CreateCustomError(Teltevex.Client.Language.Get("PageError"), Teltevex.Client.Language.Get("PageInvalid"), null));
				Errors.AddError("Kiosk Page", ex.Message, true);
				return;
			}
			// Layout must run after loading, because elements have no size until measured.
			OnResize(null);
			if (OnNavigationComplete != null) {
				OnNavigationComplete.Invoke(Url.ToString());
			}
		}

		public void ClearHistory() {
			MyHistory.Clear();
		}

		/// <summary>
		/// Builds elements from ParentElement's children in document order, matching tag names in
		/// any case. Elements are given NewPage, which suggests container elements call this again
		/// with IsRoot false. Root-only tags met in that case are logged and skipped.
		/// </summary>
		public static void LoadElements(XmlNode ParentElement, ArrayList List, PageViewer NewPage, bool IsRoot) {
			// At the root, keyboard settings reset to defaults. A keyboardtype attribute is parsed
			// case-insensitively, and an unknown value leaves OSK.
			if (IsRoot) {
				NewPage.ShowKeyboard = false;
				NewPage.ShowSingleLine = true;
				NewPage.KeyboardType = KeyboardTypes.OSK;
				if (ParentElement.Attributes["keyboardtype"] != null) {
					try {
						NewPage.KeyboardType = (KeyboardTypes)Enum.Parse(typeof(KeyboardTypes), ParentElement.Attributes["keyboardtype"].Value, true);
					} catch { }
				}
			}
			// Every child node passes through the switch, so text and comment nodes, named "#text"
			// and "#comment", reach the default branch and are logged.
			for (XmlNode Child = ParentElement.FirstChild; Child != null; Child = Child.NextSibling) {
				switch (Child.Name.ToLower()) {
					case "text":
						List.Add(new TextElement(NewPage, Child));
						break;
					case "img":
					case "image":
						List.Add(new ImgElement(NewPage, Child));
						break;
					case "br":
					case "break":
						List.Add(new BreakElement(NewPage, Child));
						break;
					case "button":
						List.Add(new ButtonElement(NewPage, Child));
						break;
					case "span":
						List.Add(new SpanElement(NewPage, Child, false));
						break;

					// Text inputs make the page ask for a keyboard; a paragraph also asks for a
					// multi-line one.
					case "inputtext":
						if (IsRoot) {
							List.Add(new InputTextElement(NewPage, Child));
							NewPage.ShowKeyboard = true;
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "inputparagraph":
						if (IsRoot) {
							List.Add(new InputParagraphElement(NewPage, Child));
							NewPage.ShowKeyboard = true;
							NewPage.ShowSingleLine = false;
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "inputchoice":
						if (IsRoot) {
							List.Add(new InputChoiceElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					// Adds no element: the hidden value is stored as the page loads, and needs
					// both name and value attributes.
					case "inputhidden":
						if (IsRoot) {
							if (Child.Attributes["name"] != null && Child.Attributes["value"] != null) {
								NewPage.SetInputValue(Child.Attributes["name"].Value, Child.Attributes["value"].Value);
							}
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					// With a value attribute only that input is removed, otherwise all stored
					// inputs are cleared; this runs at load time wherever it appears.
					case "inputclear":
						if (Child.Attributes["value"] != null) {
							NewPage.ClearInputValue(Child.Attributes["value"].Value);
						} else {
							NewPage.ClearInputValues();
						}
						break;
					case "send":
						if (IsRoot) {
							List.Add(new SendElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;

					case "video":
						List.Add(new VideoElement(NewPage, Child));
						break;
					case "help":
						List.Add(new IconElement(NewPage, Child, "Help"));
						break;
					case "info":
						List.Add(new IconElement(NewPage, Child, "Info"));
						break;
					case "warning":
						List.Add(new IconElement(NewPage, Child, "Warning"));
						break;
					case "error":
						List.Add(new IconElement(NewPage, Child, "Error"));
						break;

					case "title":
						if (IsRoot) {
							List.Add(new TitleElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "label":
						List.Add(new LabelElement(NewPage, Child));
						break;
					case "grid":
						if (IsRoot) {
							List.Add(new GridElement(NewPage, Child, false));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "table":
						if (IsRoot) {
							List.Add(new TableElement(NewPage, Child, false));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "tableheader":
						if (IsRoot) {
							List.Add(new TableHeaderElement(NewPage, Child, false));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "rss":
						if (IsRoot) {
							List.Add(new RSSElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "datetime":
						List.Add(new DateTimeElement(NewPage, Child));
						break;

					case "categories":
						if (IsRoot) {
							// A list with exactly one category stops loading at once: it is not
							// added, and later siblings are not processed.
							CategoriesElement Element = new CategoriesElement(NewPage, Child);
							if (Element.CategoryCount == 1) {
								return;
							}
							List.Add(Element);
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "subcategories":
						if (IsRoot) {
							List.Add(new SubCategoriesElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "productlist":
						if (IsRoot) {
							List.Add(new ProductListElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "product":
						if (IsRoot) {
							List.Add(new ProductElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "compare":
						if (IsRoot) {
							List.Add(new CompareElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;

					// Unknown tags are logged and skipped, so the rest of the page still loads.
					default:
						Console.WriteLine(Child.Name.ToLower() + " element not found.");
						Errors.AddError("Load Page", "The '" + Child.Name.ToLower() + "' element could not be found.", false);
						break;
				}
			}
		}

		/// <summary>
		/// Set by LoadPrintElements from the root's forwardurl attribute and followed by Print once
		/// printing ends.
		/// </summary>
		public string PrintForwardUrl {
			get { return MyPrintForwardUrl; }
			set { MyPrintForwardUrl = value; }
		}

		/// <summary>
		/// Print counterpart of LoadElements: no inputs, buttons, sends or video, an extra logo
		/// tag, and print mode passed to span, grid and table. Categories are always added here.
		/// The root clears any previous forward URL before reading a new one.
		/// </summary>
		public static void LoadPrintElements(XmlNode ParentElement, ArrayList List, PageViewer NewPage, bool IsRoot) {
			if (IsRoot) {
				NewPage.PrintForwardUrl = null;
				if (ParentElement.Attributes["forwardurl"] != null) {
					try {
						NewPage.PrintForwardUrl = ParentElement.Attributes["forwardurl"].Value;
					} catch { }
				}
			}
			for (XmlNode Child = ParentElement.FirstChild; Child != null; Child = Child.NextSibling) {
				switch (Child.Name.ToLower()) {
					case "text":
						List.Add(new TextElement(NewPage, Child));
						break;
					case "img":
					case "image":
						List.Add(new ImgElement(NewPage, Child));
						break;
					case "logo":
						List.Add(new LogoElement(NewPage, Child));
						break;
					case "br":
					case "break":
						List.Add(new BreakElement(NewPage, Child));
						break;
					case "span":
						List.Add(new SpanElement(NewPage, Child, true));
						break;
					case "help":
						List.Add(new IconElement(NewPage, Child, "Help"));
						break;
					case "info":
						List.Add(new IconElement(NewPage, Child, "Info"));
						break;
					case "warning":
						List.Add(new IconElement(NewPage, Child, "Warning"));
						break;
					case "error":
						List.Add(new IconElement(NewPage, Child, "Error"));
						break;

					case "title":
						if (IsRoot) {
							List.Add(new TitleElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "label":
						List.Add(new LabelElement(NewPage, Child));
						break;
					case "grid":
						if (IsRoot) {
							List.Add(new GridElement(NewPage, Child, true));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "table":
						if (IsRoot) {
							List.Add(new TableElement(NewPage, Child, true));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "tableheader":
						if (IsRoot) {
							List.Add(new TableHeaderElement(NewPage, Child, true));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "rss":
						if (IsRoot) {
							List.Add(new RSSElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "datetime":
						List.Add(new DateTimeElement(NewPage, Child));
						break;

					case "categories":
						if (IsRoot) {
							List.Add(new CategoriesElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "subcategories":
						if (IsRoot) {
							List.Add(new SubCategoriesElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "productlist":
						if (IsRoot) {
							List.Add(new ProductListElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;
					case "product":
						if (IsRoot) {
							List.Add(new ProductElement(NewPage, Child));
						} else {
							Errors.AddError("Load Page", "A '" + Child.Name.ToLower() + "' element can not be placed here.", false);
						}
						break;

					default:
						Console.WriteLine(Child.Name.ToLower() + " element not found.");
						Errors.AddError("Print Page", "The '" + Child.Name.ToLower() + "' element could not be found.", false);
						break;
				}
			}
		}

		public int HistoryPosition {
			get { return MyHistory.Position; }
		}

		/// <summary>
		/// Re-runs layout so a repaint uses fresh element sizes.
		/// </summary>
		public override void Refresh() {
			OnResize(null);
			base.Refresh();
		}

		/// <summary>
		/// Places the video bar in the bottom 2.2 bar heights and the player above it. Each element
		/// is then measured against the control size less margins to find the widest (at least 30%
		/// of Width) and the total height. With no elements, InnerBounds stays the full control and
		/// TotalHeight keeps its old value.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			if (!IsDisposed) {
				MyVideoBar.Bounds = new Rectangle(0, Height - (int)(Style.DefaultBarHeight * 2.2), Width, (int)(Style.DefaultBarHeight * 2.2));
				MediaPlayer.Bounds = new Rectangle(Style.DefaultMargin / 2, Style.DefaultMargin / 2, Width - Style.DefaultMargin, Height - Style.DefaultBarHeight * 2 - Style.DefaultMargin - Style.DefaultMargin);
				
				InnerBounds = new Rectangle(0, 0, Width, Height);

				int TitleOffset = 0;

				if (!string.IsNullOrEmpty(Text)) {
					TitleOffset = Style.DefaultBarHeight;
				}

				Graphics g = CreateGraphics();
				
				if (Elements.Count > 0) {
					int totalHeight = 0;
					int minWidth = (int)(Width * 0.3);
					IElement Element = null;
					Size size;
					for (int i = 0; i < Elements.Count; i++) {
						Element = (IElement)Elements[i];
						size = Element.Measure(g, this.Width - (Style.DefaultMargin * 2), this.Height - (Style.DefaultMargin * 2), false);
						if (size.Width > minWidth) {
							minWidth = size.Width;
						}
						totalHeight += size.Height;
					}

					TotalHeight = totalHeight + (Style.DefaultMargin * 2) + TitleOffset;

					int Left = 0;
					int Top = 0;

					// Default with Height 800, totalHeight 500, margin 10 and no title gives Top
					// 140. Center is half the default offset, Bottom is Height − TotalHeight, and
					// Complimentary is the mean of the Bottom and default offsets.
					switch (Style.VerticalPageAlignment) {
						case VerticalAlignment.Top:
							Top = 0;
							break;
						case VerticalAlignment.Center:
							Top = ((Height - totalHeight) / 2 - Style.DefaultMargin - TitleOffset) / 2;
							break;
						case VerticalAlignment.Bottom:
							Top = (Height - TotalHeight);
							break;
						case VerticalAlignment.Complimentary:
							Top = (Height - TotalHeight + ((Height - totalHeight) / 2 - Style.DefaultMargin - TitleOffset)) / 2;
							break;
						default:
							Top = (Height - totalHeight) / 2 - Style.DefaultMargin - TitleOffset;
							break;
					}

					// Default with Width 1000, minWidth 400 and margin 10 gives Left 290. Center
					// is half that, Right is Width − minWidth − 2 margins, and Complimentary is
					// the mean of Right and default.
					switch (Style.HorizontalPageAlignment) {
						case Teltevex.Client.TouchGUI.HorizontalAlignment.Left:
							Left = 0;
							break;
						case Teltevex.Client.TouchGUI.HorizontalAlignment.Center:
							Left = ((Width - minWidth) / 2 - Style.DefaultMargin) / 2;
							break;
						case Teltevex.Client.TouchGUI.HorizontalAlignment.Right:
							Left = Width - minWidth - Style.DefaultMargin * 2;
							break;
						case Teltevex.Client.TouchGUI.HorizontalAlignment.Complimentary:
							Left = (Width - minWidth - Style.DefaultMargin * 2 + ((Width - minWidth) / 2 - Style.DefaultMargin)) / 2;
							break;
						default:
							Left = (Width - minWidth) / 2 - Style.DefaultMargin;
							break;
					}

					InnerBounds = new Rectangle(Left, Top, minWidth + Style.DefaultMargin * 2, TotalHeight);

					// A resize can shrink the scroll range, so RenderTop is pulled back inside it;
					// a negative range (short content) ends at 0.
					if (RenderTop < -(TotalHeight - Height)) {
						RenderTop = -(TotalHeight - Height);
					}
					if (RenderTop > 0) {
						RenderTop = 0;
					}

					// Tips only appear when content overflows by more than two margins, a
					// threshold stricter than the one for starting a drag.
					if (TotalHeight > Height + Style.DefaultMargin + Style.DefaultMargin) {
						StartScrollAlert();
					} else {
						StopScrollAlert();
					}
				}
				g.Dispose();

				base.OnResize(e);
			}
		}

		/// <summary>
		/// Draws the page or the overlay chosen by MyPageType. A zero-width InnerBounds, which
		/// happens before the first layout, falls back to the whole control.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			if (AppSettings.Smoothing) {
				e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
			}
			Rectangle StartRect = InnerBounds;
			if (StartRect.Width == 0) {
				StartRect = new Rectangle(0, 0, Width, Height);
			}

			Rectangle r;
			// The doubled corner is halved when taller than the content box; it only gates the
			// video frame.
			int corner = Style.Corner + Style.Corner;
			if (corner > StartRect.Height) {
				corner = corner / 2;
			}

			switch (MyPageType) {
				case PageTypes.Normal:
					if (Style.FillPage) {
						Art.FillRoundRectangle(e.Graphics, Style.MenuBrush, new Rectangle(0, 0, Width - 1, Height - 1), Style.DefaultRoundingAmount);
					} else {
						Art.FillRoundRectangle(e.Graphics, Style.MenuBrush, new Rectangle(StartRect.Left, StartRect.Top, StartRect.Width - 1, StartRect.Height - 1), Style.DefaultRoundingAmount);
					}
					// Elements stack from the box's top margin shifted by the scroll offset. Only
					// those crossing the clip rectangle are rendered, but Top advances for every
					// element so positions stay consistent.
					int Top = (int)Math.Round(RenderTop) + this.InnerBounds.Top + Style.DefaultMargin;
					IElement Element = null;
					Size size;
					for (int i = 0; i < Elements.Count; i++) {
						Element = (IElement)Elements[i];
						size = Element.Size;
						if (Top < e.ClipRectangle.Bottom && (Top + size.Height) > e.ClipRectangle.Top) {
							Element.Render(e.Graphics, e.ClipRectangle, this.InnerBounds.Left + (this.InnerBounds.Width / 2), Top, this.InnerBounds.Width - (Style.DefaultMargin * 2), false);
						}
						Top += size.Height;
					}
					// Tips and other render controls draw last, over the content.
					base.RenderControls(e);
					break;
				// Faded snapshot, a shadowed square two bar heights wide, and the loading symbol
				// centred in it.
				case PageTypes.Loading:
					if (PageImage != null) {
						Art.DrawImageDisabled(e.Graphics, PageImage, new Rectangle(0, 0, Width, Height), 0.5f);
					}
					Art.FillRoundRectangle(e.Graphics, Art.ShadowBrush, new Rectangle((Width - (Style.DefaultBarHeight * 2)) / 2 + Style.ShadowWidth, (Height - (Style.DefaultBarHeight * 2)) / 2 + Style.ShadowWidth, Style.DefaultBarHeight * 2, Style.DefaultBarHeight * 2), Style.DefaultRoundingAmount);
					Art.FillRoundRectangle(e.Graphics, Style.AlertBrush, new Rectangle((Width - (Style.DefaultBarHeight * 2)) / 2, (Height - (Style.DefaultBarHeight * 2)) / 2, Style.DefaultBarHeight * 2, Style.DefaultBarHeight * 2), Style.DefaultRoundingAmount);

					GraphicsPath gp = Art.GetSymbols(Symbols.Loading, new RectangleF((Width - (Style.DefaultBarHeight * 1.5f)) / 2, (Height - (Style.DefaultBarHeight * 1.5f)) / 2, Style.DefaultBarHeight * 1.5f, Style.DefaultBarHeight * 1.5f));
					e.Graphics.FillPath(Style.AlertTextBrush, gp);

					break;
				// A ten-by-three-bar box: the left quarter holds the icon and the rest holds
				// "Printing" or the translated printer error.
				case PageTypes.Printing:
					if (PageImage != null) {
						Art.DrawImageDisabled(e.Graphics, PageImage, new Rectangle(0, 0, Width, Height), 0.5f);
					}
					Art.FillRoundRectangle(e.Graphics, Art.ShadowBrush, new Rectangle((Width - (Style.DefaultBarHeight * 10)) / 2 + Style.ShadowWidth, (Height - (Style.DefaultBarHeight * 3)) / 2 + Style.ShadowWidth, Style.DefaultBarHeight * 10, Style.DefaultBarHeight * 3), Style.DefaultRoundingAmount);
					Art.FillRoundRectangle(e.Graphics, Style.AlertBrush, new Rectangle((Width - (Style.DefaultBarHeight * 10)) / 2, (Height - (Style.DefaultBarHeight * 3)) / 2, Style.DefaultBarHeight * 10, Style.DefaultBarHeight * 3), Style.DefaultRoundingAmount);

					Rectangle Bounds = new Rectangle((Width - (Style.DefaultBarHeight * 10)) / 2 + Style.DefaultMargin, (Height - (Style.DefaultBarHeight * 3)) / 2 + Style.DefaultMargin, Style.DefaultBarHeight * 10 - Style.DefaultMargin * 2, Style.DefaultBarHeight * 3 - Style.DefaultMargin * 2);
					if (LastPrinterError == null) {
						if (PrintIcon != null) {
							Art.DrawImageInMiddle(e.Graphics, PrintIcon, new Rectangle(Bounds.Left, Bounds.Top, (int)(Bounds.Width * 0.25), Bounds.Height), 8);
						}
						Art.DrawTextInMiddle(e.Graphics, Teltevex.Client.Language.Get("Printing"), Style.DefaultMargin * 1.5f, Style.AlertTextBrush, new Rectangle(Bounds.Left + (int)(Bounds.Width * 0.25), Bounds.Top, (int)(Bounds.Width * 0.75), Bounds.Height));
					} else {
						if (MyPrintErrorIcon != null) {
							Art.DrawImageInMiddle(e.Graphics, PrintErrorIcon, new Rectangle(Bounds.Left, Bounds.Top, (int)(Bounds.Width * 0.25), Bounds.Height), 8);
						}
						if (LastPrinterError != null) {
							Art.DrawTextInMiddle(e.Graphics, Teltevex.Client.Language.Parse(LastPrinterError), Style.DefaultMargin * 1.5f, Style.AlertTextBrush, new Rectangle(Bounds.Left + (int)(Bounds.Width * 0.25), Bounds.Top, (int)(Bounds.Width * 0.75), Bounds.Height));
						}
					}
					break;
				// Same box as printing, holding whatever icon and message ShowAlert or
				// TSShowPrinterError supplied.
				case PageTypes.Alert:
					if (PageImage != null) {
						Art.DrawImageDisabled(e.Graphics, PageImage, new Rectangle(0, 0, Width, Height), 0.5f);
					}
					Art.FillRoundRectangle(e.Graphics, Art.ShadowBrush, new Rectangle((Width - (Style.DefaultBarHeight * 10)) / 2 + Style.ShadowWidth, (Height - (Style.DefaultBarHeight * 3)) / 2 + Style.ShadowWidth, Style.DefaultBarHeight * 10, Style.DefaultBarHeight * 3), Style.DefaultRoundingAmount);
					Art.FillRoundRectangle(e.Graphics, Style.AlertBrush, new Rectangle((Width - (Style.DefaultBarHeight * 10)) / 2, (Height - (Style.DefaultBarHeight * 3)) / 2, Style.DefaultBarHeight * 10, Style.DefaultBarHeight * 3), Style.DefaultRoundingAmount);

					Bounds = new Rectangle((Width - (Style.DefaultBarHeight * 10)) / 2 + Style.DefaultMargin, (Height - (Style.DefaultBarHeight * 3)) / 2 + Style.DefaultMargin, Style.DefaultBarHeight * 10 - Style.DefaultMargin * 2, Style.DefaultBarHeight * 3 - Style.DefaultMargin * 2);
					if (AlertIcon != null) {
						Art.DrawImageInMiddle(e.Graphics, AlertIcon, new Rectangle(Bounds.Left, Bounds.Top, (int)(Bounds.Width * 0.25), Bounds.Height), 8);
					}
					if (MyAlertMessage != null) {
						Art.DrawTextInMiddle(e.Graphics, MyAlertMessage, Style.DefaultMargin * 1.5f, Style.AlertTextBrush, new Rectangle(Bounds.Left + (int)(Bounds.Width * 0.25), Bounds.Top, (int)(Bounds.Width * 0.75), Bounds.Height));
					}
					break;
				// A black frame above the control bar; the player control sits on top of it.
				case PageTypes.Video:
					if (StartRect.Width > corner && StartRect.Height > corner) {
						r = new Rectangle(StartRect.Left, StartRect.Top, StartRect.Width, StartRect.Height - Style.DefaultBarHeight * 2 - Style.DefaultMargin);
						Art.FillRoundRectangle(e.Graphics, Brushes.Black, r, Style.DefaultRoundingAmount);
						base.RenderControls(e);
					}

					break;
			}
		}

		/// <summary>
		/// Writes a "kiosk" document carrying the kiosk's name and location, the current time, and
		/// one value per stored input. The type tag comes from the runtime type: true gives type
		/// "Boolean" and text "true". Other types, such as decimal, fall through to String. Order
		/// follows Hashtable enumeration, not insertion, and keys must be strings.
		/// </summary>
		public string GetVariableXml() {
			StringBuilder sb = new StringBuilder();
			sb.Append("<kiosk name=\"" + Tools.XmlEncode(AppSettings.Name) + "\" location=\"" + Tools.XmlEncode(AppSettings.Location) + "\" datetime=\"" + Tools.XmlEncode(Tools.DateTimeToString(DateTime.Now)) + "\">\r\n");
			IDictionaryEnumerator PairEnumerator = MyInputValues.GetEnumerator();
			object val;
			while (PairEnumerator.MoveNext()) {
				val = PairEnumerator.Value;
				if (val == null) {
					sb.Append("\t<value name=\"" + Tools.XmlEncode((string)PairEnumerator.Key) + "\" type=\"Unknown\" ></value>\r\n");
				} else if (val is bool) {
					sb.Append("\t<value name=\"" + Tools.XmlEncode((string)PairEnumerator.Key) + "\" type=\"Boolean\" >" + val.ToString().ToLower() + "</value>\r\n");
				} else if (val is DateTime) {
					sb.Append("\t<value name=\"" + Tools.XmlEncode((string)PairEnumerator.Key) + "\" type=\"Date\" >" + Tools.DateTimeToString((DateTime)val) + "</value>\r\n");
				} else if (val is TimeSpan) {
					sb.Append("\t<value name=\"" + Tools.XmlEncode((string)PairEnumerator.Key) + "\" type=\"Time\" >" + Tools.TimeToString((TimeSpan)val) + "</value>\r\n");
				} else if (val is int || val is short || val is long) {
					sb.Append("\t<value name=\"" + Tools.XmlEncode((string)PairEnumerator.Key) + "\" type=\"Integer\" >" + val.ToString() + "</value>\r\n");
				} else if (val is float || val is float || val is double) {
					sb.Append("\t<value name=\"" + Tools.XmlEncode((string)PairEnumerator.Key) + "\" type=\"Float\" >" + val.ToString() + "</value>\r\n");
				} else {
					sb.Append("\t<value name=\"" + Tools.XmlEncode((string)PairEnumerator.Key) + "\" type=\"String\" >" + Tools.XmlEncode(val.ToString()) + "</value>\r\n");
				}
			}
			sb.Append("</kiosk>\r\n");
			return sb.ToString();
		}
		
		/// <summary>
		/// Only shows tips and never hides them. The up tip appears once content is scrolled more
		/// than a bar height from the top, the down tip while more than a bar height remains below.
		/// TotalHeight 1000, Height 600, bar 40 and RenderTop −200 show both.
		/// </summary>
		private void StartScrollAlert() {
			if (Style.ReversePageDragArrows) {
				MyTipDown.Symbol = Symbols.Drop;
				MyTipUp.Symbol = Symbols.Rise;
			} else {
				MyTipDown.Symbol = Symbols.Rise;
				MyTipUp.Symbol = Symbols.Drop;
			}

			if (RenderTop < -Style.DefaultBarHeight) {
				MyTipUp.Show(Width - Style.DefaultBarHeight * 3, Style.DefaultBarHeight);
			}
			if (RenderTop > -(TotalHeight - Height) + Style.DefaultBarHeight) {
				MyTipDown.Show(Width - Style.DefaultBarHeight * 3, Height - Style.DefaultBarHeight);
			}
		}

		private void StopScrollAlert() {
			MyTipUp.Hide();
			MyTipDown.Hide();
		}

		/// <summary>
		/// On any overlay page Enter returns to Normal and frees the snapshot, and nothing else
		/// happens. On Normal pages each text input in order gets the key, up to and including the
		/// first that is also a mouse element; that one is repainted.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e) {
			if (MyPageType != PageTypes.Normal) {
				if (e.KeyChar == '\r') {
					if (PageImage != null) {
						PageImage.Dispose();
						PageImage = null;
					}
					MyPageType = PageTypes.Normal;
					Invalidate();
				}
			} else {
				ITextInputElement InputElement;
				for (int i = 0; i < Elements.Count; i++) {
					if (Elements[i] is ITextInputElement) {
						InputElement = (ITextInputElement)Elements[i];
						InputElement.OnKeyPress(e.KeyChar);
						if (InputElement is IMouseElement) {
							Invalidate(((IMouseElement)InputElement).Bounds);
							break;
						}
					}
				}
				base.OnKeyPress(e);
			}
		}

		/// <summary>
		/// Command keys fan out to text inputs the same way, and base processing always runs so
		/// other shortcuts still work.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (MyPageType != PageTypes.Normal) {
				return base.ProcessCmdKey(ref msg, keyData);
			} else {
				ITextInputElement InputElement;
				for (int i = 0; i < Elements.Count; i++) {
					if (Elements[i] is ITextInputElement) {
						InputElement = (ITextInputElement)Elements[i];
						InputElement.OnCmdKeyPress(keyData);
						if (Elements[i] is IMouseElement) {
							Invalidate(((IMouseElement)Elements[i]).Bounds);
							break;
						}
					}
				}
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}

		/// <summary>
		/// An alert is dismissed by any press. Otherwise the first mouse element whose bounds hold
		/// the point and whose OnMouseDown returns non-null owns the press; the returned element
		/// may differ from the one hit. A press owned by no element starts a drag, but only if the
		/// page overflows.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			if (MyPageType == PageTypes.Alert) {
				if (PageImage != null) {
					PageImage.Dispose();
					PageImage = null;
				}
				MyPageType = PageTypes.Normal;
				Sounds.Play(SoundEvents.Click);
				Invalidate();
			} else {
				CurrentMouseElement = null;
				IMouseElement TempElement;
				Rectangle r = new Rectangle(0, 0, Width, Height);
				for (int i = 0; i < Elements.Count; i++) {
					if (Elements[i] is IMouseElement) {
						TempElement = (IMouseElement)Elements[i];
						if (TempElement.Bounds.Contains(e.X, e.Y)) {
							CurrentMouseElement = TempElement.OnMouseDown(e.X, e.Y);
							if (CurrentMouseElement != null) {
								Invalidate(CurrentMouseElement.Bounds);
								break;
							}
						}
					}
				}
				if (CurrentMouseElement == null && TotalHeight > Height) {
					Grabbed = true;
					GrabY = e.Y;
				}
				base.OnMouseDown(e);
			}
		}

		/// <summary>
		/// Velocity accumulates while dragging, scaled by 0.1 + 0.8 × sensitivity/100: sensitivity
		/// 50 turns a 20-pixel move into +10. It is capped at ±100 pixels per tick.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			if (Grabbed) {
				int MoveY = e.Y - GrabY;
				GrabMove = GrabMove + (MoveY * (0.1f + 0.8f * (Style.PageDragSensitivity / 100f)));
				if (GrabMove > 100) { GrabMove = 100; }
				if (GrabMove < -100) { GrabMove = -100; }
				GrabY = e.Y;
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// The element that took the press gets the release, even if the pointer has left it.
		/// Ending the drag lets the timer spring the page back into range.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			if (CurrentMouseElement != null) {
				CurrentMouseElement.OnMouseUp(e.X, e.Y);
				if (CurrentMouseElement != null) {
					Invalidate(CurrentMouseElement.Bounds);
				}
				CurrentMouseElement = null;
			}
			Grabbed = false;
			base.OnMouseUp(e);
		}
	}
}
