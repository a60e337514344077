/*
 * Provides a borderless, topmost, full-screen window base for the kiosk with a hidden PIN pad, and
 * the settings dialog its menu opens. The constructor creates the corner hotspot and the pad only
 * when PINs are enabled. OnResize lays them out from the client size, and OnControlAdded keeps
 * them above whatever a subclass adds later. Pad keys collect up to 12 digits; OK hides the pad,
 * compares the digits and then calls the virtual hooks. OnMenuPress routes menu items by caption
 * to message boxes or to SettingsForm, which collects one save action per row and runs them all
 * only on OK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Teltevex.Client.User;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// A full-screen kiosk window. With AppSettings.HasPin, a touch of the hidden corner (top left, or bottom
	/// left with PinpadPositions.BelowTaskBar) opens a PIN pad; the right PIN calls OnCorrectPin, the security
	/// PIN OnCorrectSecurityPin. OnMenuPress carries out the items of the kiosk's menu.
	/// </summary>
	public class FullForm : Form
	{
		/// <summary>
		/// Set by the constructor; UpdateCursor shows the pointer only when this is false.
		/// </summary>
		private Boolean MyHideCursor;
		/// <summary>
		/// Records the last state this window set, so ShowCursor calls Cursor.Show or Cursor.Hide
		/// only on a change. The system keeps a display count, so repeated hides would otherwise
		/// need as many shows to undo.
		/// </summary>
		private Boolean MyCursorShown = true;
		/// <summary>
		/// Null when AppSettings.HasPin was false at construction. MyPad and MyEntry are then null
		/// too, and OnResize and OnControlAdded rely on that pairing by checking only this field.
		/// </summary>
		private Control MyCorner;
		private Panel MyPad;
		private Label MyEntry;
		/// <summary>
		/// Digits typed since the pad opened. It is reset on every show and hide, so a later user
		/// never inherits earlier input.
		/// </summary>
		private String MyDigits = "";
		/// <summary>
		/// Created for every window, even one without a PIN, but only the pad starts it.
		/// </summary>
		private Timer MyPadTimer = new Timer();

		/// <summary>
		/// A full-screen window with the title and icon; NewHideCursor hides the pointer over it (a touch screen).
		/// </summary>
		public FullForm(String NewTitle, Icon NewIcon, Boolean NewHideCursor)
		{
			Text = NewTitle;
			Icon = NewIcon;
			MyHideCursor = NewHideCursor;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			if (AppSettings.HasPin)
			{
				MyCorner = new Label();
				MyCorner.Name = "PinCorner";
				MyCorner.BackColor = Color.Transparent;
				MyCorner.Click += delegate { ShowPad(); };
				MyPad = new Panel();
				MyPad.Name = "Pinpad";
				MyPad.Visible = false;
				MyPad.BorderStyle = BorderStyle.FixedSingle;
				MyPad.BackColor = SystemColors.Control;
				MyEntry = new Label();
				MyEntry.TextAlign = ContentAlignment.MiddleCenter;
				MyPad.Controls.Add(MyEntry);
				// The entry label is added first and the twelve keys follow in reading order.
				// OnResize relies on this order: it places control i, counting from 1, at column
				// (i - 1) % 3 and row (i - 1) / 3.
				foreach (String Key in new String[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "X", "0", "OK" })
				{
					System.Windows.Forms.Button Press = new System.Windows.Forms.Button();
					Press.Name = "Pin" + Key;
					Press.Text = Key;
					Press.Click += Pad_Click;
					MyPad.Controls.Add(Press);
				}
				// Twenty seconds. Each show and each key press restarts the timer, so the pad
				// closes after that long without a touch.
				MyPadTimer.Interval = 20000;
				MyPadTimer.Tick += delegate { HidePad(); };
				Controls.Add(MyCorner);
				Controls.Add(MyPad);
			}
		}

		/// <summary>
		/// Called when the right PIN is entered.
		/// </summary>
		public virtual void OnCorrectPin()
		{
		}

		/// <summary>
		/// Called when the security PIN is entered.
		/// </summary>
		public virtual void OnCorrectSecurityPin()
		{
		}

		/// <summary>
		/// Shows or hides the pointer.
		/// </summary>
		public void ShowCursor(Boolean NewShow)
		{
			if (NewShow != MyCursorShown)
			{
				MyCursorShown = NewShow;
				if (NewShow)
				{
					Cursor.Show();
				}
				else
				{
					Cursor.Hide();
				}
			}
		}

		/// <summary>
		/// Shows or hides the pointer as this window wants it.
		/// </summary>
		public void UpdateCursor()
		{
			ShowCursor(!MyHideCursor);
		}

		/// <summary>
		/// The window is made full-screen as it first shows: a subclass's parts exist by then.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Border and bounds are set before maximizing, so the window covers the whole primary
			// screen with no frame. It does this on load rather than in the constructor.
			FormBorderStyle = FormBorderStyle.None;
			Bounds = Screen.PrimaryScreen.Bounds;
			WindowState = FormWindowState.Maximized;
			UpdateCursor();
			base.OnLoad(e);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			// This runs for every control added afterwards. It raises the pad and then the corner
			// again, so the hidden hotspot stays above a subclass's full-screen content and can
			// still be touched.
			base.OnControlAdded(e);
			if (MyCorner != null)
			{
				MyPad.BringToFront();
				MyCorner.BringToFront();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			if (MyCorner != null)
			{
				// Side, the corner square, is a 25th of the shorter client side but at least 24
				// pixels. Cell, one key, is 2/15 of that side but at least 50. At 1920 by 1080,
				// Side is 43 and Cell is 144, giving a pad 432 wide and 672 high.
				Int32 Side = Math.Max(24, Math.Min(ClientSize.Width, ClientSize.Height) / 25);
				Int32 Cell = Math.Max(50, Math.Min(ClientSize.Width, ClientSize.Height) * 2 / 15);
				Int32 Wide = Cell * 3;
				Int32 High = Cell * 14 / 3;
				Boolean Bottom = AppSettings.PinpadPosition == PinpadPositions.BelowTaskBar;
				// The corner goes at the bottom left when PinpadPositions.BelowTaskBar is set, and
				// at the top left otherwise.
				MyCorner.SetBounds(0, Bottom ? ClientSize.Height - Side : 0, Side, Side);
				if (Bottom)
				{
					// The pad sits just right of the corner, with its bottom level with the
					// corner's top.
					MyPad.SetBounds(Side, ClientSize.Height - Side - High, Wide, High);
				}
				else
				{
					MyPad.SetBounds((ClientSize.Width - Wide) / 2, (ClientSize.Height - High) / 2, Wide, High);
				}
				// The entry label takes the space left above the four rows of keys, about two
				// thirds of a cell; at 1080 pixels high that is 96 pixels.
				MyEntry.SetBounds(0, 0, Wide, High - Cell * 4);
				// The text is a third of the entry's height but at least 8 pixels, and every key
				// reuses the same font.
				MyEntry.Font = new Font(FontFamily.GenericSansSerif, Math.Max(8, MyEntry.Height / 3), GraphicsUnit.Pixel);
				for (Int32 i = 1; i < MyPad.Controls.Count; i++)
				{
					MyPad.Controls[i].SetBounds(((i - 1) % 3) * Cell, MyEntry.Bottom + ((i - 1) / 3) * Cell, Cell, Cell);
					MyPad.Controls[i].Font = MyEntry.Font;
				}
			}
			base.OnResize(e);
		}

		private void ShowPad()
		{
			MyDigits = "";
			MyEntry.Text = "PIN";
			MyPad.Visible = true;
			MyPad.BringToFront();
			// Start on a running Windows Forms timer does not reset its countdown, so the timer is
			// stopped first to restart the full interval.
			MyPadTimer.Stop();
			MyPadTimer.Start();
		}

		private void HidePad()
		{
			MyPadTimer.Stop();
			MyDigits = "";
			MyPad.Visible = false;
		}

		private void Pad_Click(Object Sender, EventArgs e)
		{
			// The key is identified by its caption, so the captions set in the constructor double
			// as the pad's commands.
			String Key = ((Control)Sender).Text;
			MyPadTimer.Stop();
			MyPadTimer.Start();
			if (Key == "X")
			{
				HidePad();
			}
			else if (Key == "OK")
			{
				// The digits are copied before HidePad clears MyDigits. The pad is hidden before
				// either hook runs, so a hook can open its own windows.
				String Digits = MyDigits;
				HidePad();
				// The normal PIN is checked first, so when both PINs are equal only OnCorrectPin
				// runs. An empty entry can match only AppSettings.Pin, because the security branch
				// requires at least one digit. A wrong entry just closes the pad.
				if (Digits == AppSettings.Pin)
				{
					OnCorrectPin();
				}
				else if (Digits != "" && Digits == AppSettings.SecurityPin)
				{
					OnCorrectSecurityPin();
				}
			}
			else if (MyDigits.Length < 12)
			{
				MyDigits += Key;
				MyEntry.Text = new String('*', MyDigits.Length);
			}
		}

		/// <summary>
		/// Carries out a pressed item of the kiosk's menu, found by its text.
		/// </summary>
		public virtual void OnMenuPress(Object Sender, EventArgs e)
		{
			// Items are matched by caption, so an item whose text matches no case does nothing.
			// The cast requires the sender to be a MenuItem.
			switch (((MenuItem)Sender).Text)
			{
				case "Preferences":
					ShowPreferences();
					break;
				case "Styles":
					ShowStyles();
					break;
				case "License":
					ErrorForm.Tell(this, "License", AppSettings.AppName + " is not licensed on this computer.\r\nThis copy runs without a licence: the licence check refuses it.", 30);
					break;
				case "About":
					// The version is read from the runtime type's assembly, so a subclass in
					// another assembly reports its own version.
					ErrorForm.Tell(this, "About", AppSettings.AppName + "\r\nVersion " + GetType().Assembly.GetName().Version, 30);
					break;
				case "TELTEVEX.com":
					try
					{
						// The address is opened through the shell. A failure is recorded with
						// Errors.AddError rather than thrown to the menu.
						Process.Start("http://www.teltevex.com/");
					}
					catch (Exception ex)
					{
						Errors.AddError("TELTEVEX.com", "Unable to open http://www.teltevex.com/. " + ex.Message, true);
					}
					break;
				case "Check For Updates":
					ErrorForm.Tell(this, "Updates", "The update service cannot be reached from this copy, so no updates can be checked for.", 30);
					break;
				case "Help":
					ErrorForm.Tell(this, "Help", AppSettings.AppName + " shows its home page after a touch of the attract screen; Exit, or no touch for the timeout, returns to it."
						+ "\r\n" + OnceForm.Hint() + "\r\nPreferences sets the pages, timeout, PIN and kiosk name; Styles sets the look.", 60);
					break;
				case "Quit":
					Close();
					break;
			}
		}

		/// <summary>
		/// Rows appear only for the features AppSettings enables, and each row's delegate writes
		/// straight to AppSettings. SettingsForm runs the delegates only on OK. The dialog is
		/// disposed afterwards because a form shown with ShowDialog is not disposed when it closes.
		/// </summary>
		private void ShowPreferences()
		{
			SettingsForm Settings = new SettingsForm("Preferences");
			if (AppSettings.HasHomePage)
			{
				Settings.AddText("HomePage", AppSettings.HomePageName ?? "Home Page", AppSettings.HomePage, AppSettings.HomePageFilter, delegate(String Value) { AppSettings.HomePage = Value; });
			}
			if (AppSettings.HasSearchPage)
			{
				Settings.AddText("SearchPage", AppSettings.SearchPageName ?? "Search Page", AppSettings.SearchPage, AppSettings.SearchPageFilter, delegate(String Value) { AppSettings.SearchPage = Value; });
			}
			if (AppSettings.HasKeyboard)
			{
				Settings.AddCheck("TouchKeyboard", "Touch Keyboard", AppSettings.TouchKeyboard, delegate(Boolean Value) { AppSettings.TouchKeyboard = Value; });
			}
			if (AppSettings.HasPrinter)
			{
				Settings.AddCheck("Printer", "Printer", AppSettings.Printer, delegate(Boolean Value) { AppSettings.Printer = Value; });
			}
			if (AppSettings.HasTimeout)
			{
				Settings.AddText("Timeout", "Timeout (seconds, 0 for none)", AppSettings.Timeout.ToString(), null, delegate(String Value) { AppSettings.Timeout = Tools.ToInt(Value); });
			}
			if (AppSettings.HasPin)
			{
				Settings.AddText("Pin", "PIN", AppSettings.Pin, null, delegate(String Value) { AppSettings.Pin = Value; });
				Settings.AddText("SecurityPin", "Security PIN", AppSettings.SecurityPin, null, delegate(String Value) { AppSettings.SecurityPin = Value; });
			}
			if (AppSettings.HasLanguageFile)
			{
				// The language row starts empty. On OK, a path naming an existing file is copied
				// over Language.txt in the content folder, replacing it, and Language.Start runs
				// again; an empty or missing path changes nothing.
				Settings.AddText("LanguageFile", "Language File", "", "Language file (*.txt)|*.txt|All files (*.*)|*.*", delegate(String Value)
				{
					if (File.Exists(Value))
					{
						File.Copy(Value, AppSettings.ContentFolder + "Language.txt", true);
						Language.Start();
					}
				});
			}
			Settings.AddText("Name", "Kiosk Name", AppSettings.Name, null, delegate(String Value) { AppSettings.Name = Value; });
			Settings.AddText("Location", "Location", AppSettings.Location, null, delegate(String Value) { AppSettings.Location = Value; });
			Settings.AddCheck("MenuLock", "Menu Lock", AppSettings.MenuLock, delegate(Boolean Value) { AppSettings.MenuLock = Value; });
			Settings.ShowDialog(this);
			Settings.Dispose();
		}

		/// <summary>
		/// Style values are edited through the save delegates, which run only on OK, so Cancel
		/// leaves Values unchanged. Only the OK result passes Values to Style.Save.
		/// </summary>
		private void ShowStyles()
		{
			Dictionary<String, String> Values = TouchGUI.Style.Values;
			SettingsForm Settings = new SettingsForm("Styles");
			// Text and Choice are local shorthands. Each row reads its current value with Get,
			// which gives an empty string when the key is missing, and writes the value back under
			// the same key. Choice without an enum type offers True and False.
			Action<String, String> Text = delegate(String Name, String Label) { Settings.AddText(Name, Label, Get(Values, Name), null, delegate(String Value) { Values[Name] = Value; }); };
			Action<String, String, Type> Choice = delegate(String Name, String Label, Type Kind) { Settings.AddChoice(Name, Label, Get(Values, Name), Kind == null ? new String[] { "True", "False" } : Enum.GetNames(Kind), delegate(String Value) { Values[Name] = Value; }); };
			Text("BackgroundColor", "Background Colour");
			Text("ForegroundColor", "Button Colour");
			Text("MenuColor", "Menu Colour");
			Text("MenuOpacity", "Menu Opacity (0-255)");
			Text("TextColor", "Text Colour");
			Text("LabelColor", "Label Colour");
			if (AppSettings.HasExtendedStyles)
			{
				Choice("ButtonStyle", "Button Style", typeof(TouchGUI.ButtonStyles));
				Choice("FillPage", "Fill Page", null);
			}
			if (AppSettings.HasPageAlignment)
			{
				Choice("HorizontalPageAlignment", "Page Alignment Across", typeof(TouchGUI.HorizontalAlignment));
				Choice("VerticalPageAlignment", "Page Alignment Down", typeof(TouchGUI.VerticalAlignment));
			}
			Text("PageDragFriction", "Page Drag Friction (0-100)");
			Text("PageDragBounce", "Page Drag Bounce (0-100)");
			Text("PageDragSensitivity", "Page Drag Sensitivity (0-100)");
			Choice("ReversePageDragArrows", "Reverse Page Drag Arrows", null);
			Settings.AddText("Logo", "Logo", Get(Values, "Logo"), "Images (*.png;*.jpg;*.gif;*.bmp)|*.png;*.jpg;*.gif;*.bmp|All files (*.*)|*.*", delegate(String Value) { Values["Logo"] = Value; });
			if (Settings.ShowDialog(this) == DialogResult.OK)
			{
				TouchGUI.Style.Save(Values);
			}
			Settings.Dispose();
		}

		private static String Get(Dictionary<String, String> Values, String Name)
		{
			String Value;
			return Values.TryGetValue(Name, out Value) ? Value : "";
		}

		/// <summary>
		/// Only the timer is disposed here; the corner, the pad and its keys are in Controls and
		/// are disposed with the form.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				MyPadTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A dialog of labelled settings, sized for touch; OK keeps the values shown, Cancel leaves them.
	/// </summary>
	internal class SettingsForm : Form
	{
		/// <summary>
		/// The height in pixels of every row and of the OK and Cancel buttons.
		/// </summary>
		private const Int32 Row = 44;
		private Panel MyRows = new Panel();
		/// <summary>
		/// Holds one save action per row, in row order. Its count also gives the next row's top, so
		/// each row must be laid out by AddRow before its save is added.
		/// </summary>
		private List<MethodInvoker> MySaves = new List<MethodInvoker>();

		internal SettingsForm(String NewTitle)
		{
			Text = NewTitle;
			TopMost = true;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Font = new Font(FontFamily.GenericSansSerif, 12);
			// The starting height fits the button strip and margins; AddRow enlarges it as rows
			// are added.
			ClientSize = new Size(760, Row + 24);
			MyRows.AutoScroll = true;
			// Anchored on all sides, the panel grows with the client area and always ends 60
			// pixels above the bottom. That leaves room for the buttons, whose tops are 52 pixels
			// above the bottom.
			MyRows.SetBounds(0, 0, ClientSize.Width, 8);
			MyRows.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(MyRows);
			// Both buttons are 136 wide and measured from the right edge: OK spans width - 288 to
			// width - 152, and Cancel starts 8 pixels further right.
			System.Windows.Forms.Button OK = AddButton("OK", 288);
			// The saves run in the order the rows were added, before the result is set. Setting
			// DialogResult then closes the modal dialog.
			OK.Click += delegate
			{
				foreach (MethodInvoker Save in MySaves)
				{
					Save();
				}
				DialogResult = DialogResult.OK;
			};
			AcceptButton = OK;
			CancelButton = AddButton("Cancel", 144);
			// Cancel closes the dialog through its DialogResult without running any save.
			CancelButton.DialogResult = DialogResult.Cancel;
		}

		private System.Windows.Forms.Button AddButton(String NewText, Int32 NewRight)
		{
			System.Windows.Forms.Button Press = new System.Windows.Forms.Button();
			Press.Name = NewText;
			Press.Text = NewText;
			// Placed 8 pixels above the bottom edge and anchored bottom-right, so later height
			// changes keep the buttons at the foot of the dialog.
			Press.SetBounds(ClientSize.Width - NewRight, ClientSize.Height - Row - 8, 136, Row);
			Press.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.Add(Press);
			return Press;
		}

		private void AddRow(String NewLabel, Control NewEditor, Control NewExtra)
		{
			Int32 Top = MySaves.Count * Row;
			// The height fits the rows so far plus this one, the buttons and the margins, but
			// stops 40 pixels short of the working area; past that, the panel's AutoScroll takes
			// over. For the third row, Top is 88 and the height becomes 88 + 88 + 24 = 200.
			ClientSize = new Size(ClientSize.Width, Math.Min(Screen.PrimaryScreen.WorkingArea.Height - 40, Top + Row * 2 + 24));
			Label Caption = new Label();
			Caption.Text = NewLabel;
			Caption.TextAlign = ContentAlignment.MiddleLeft;
			Caption.SetBounds(8, Top, 290, Row);
			MyRows.Controls.Add(Caption);
			MyRows.Controls.Add(NewEditor);
			// The editor keeps its own height and is centred down the row: a text box uses its
			// default height, while a check box fills the row.
			NewEditor.SetBounds(300, Top + (Row - NewEditor.Height) / 2, 360, NewEditor.Height);
			if (NewExtra != null)
			{
				// The optional extra control, the browse button, sits right of the editor and is
				// 56 wide and 4 pixels shorter than the row.
				NewExtra.SetBounds(668, Top + 2, 56, Row - 4);
				MyRows.Controls.Add(NewExtra);
			}
		}

		/// <summary>A text; with a file filter, a button beside it picks a file.</summary>
		internal void AddText(String Name, String NewLabel, String Value, String Filter, Action<String> Save)
		{
			TextBox Editor = new TextBox();
			Editor.Name = Name;
			Editor.Text = Value;
			System.Windows.Forms.Button Browse = null;
			if (Filter != null)
			{
				Browse = new System.Windows.Forms.Button();
				Browse.Text = "...";
				Browse.Click += delegate
				{
					using (OpenFileDialog Pick = new OpenFileDialog())
					{
						Pick.Filter = Filter;
						Pick.Title = NewLabel;
						if (Pick.ShowDialog(this) == DialogResult.OK)
						{
							Editor.Text = Pick.FileName;
						}
					}
				};
			}
			AddRow(NewLabel, Editor, Browse);
			// The delegate reads the box only when OK runs, so typing and picked files take effect
			// only then.
			MySaves.Add(delegate { Save(Editor.Text); });
		}

		/// <summary>A yes/no value; a touch anywhere on its row's box turns it.</summary>
		internal void AddCheck(String Name, String NewLabel, Boolean Value, Action<Boolean> Save)
		{
			CheckBox Editor = new CheckBox();
			Editor.Name = Name;
			Editor.Checked = Value;
			Editor.Height = Row;
			AddRow(NewLabel, Editor, null);
			MySaves.Add(delegate { Save(Editor.Checked); });
		}

		/// <summary>One of the given values.</summary>
		internal void AddChoice(String Name, String NewLabel, String Value, String[] Choices, Action<String> Save)
		{
			ComboBox Editor = new ComboBox();
			Editor.Name = Name;
			Editor.DropDownStyle = ComboBoxStyle.DropDownList;
			Editor.Items.AddRange(Choices);
			// The stored value is matched case-insensitively. An unknown or empty value selects
			// the first choice, which OK then writes back. Choices must not be empty, or selecting
			// index 0 fails.
			Editor.SelectedIndex = Math.Max(0, Array.FindIndex(Choices, delegate(String Choice) { return String.Equals(Choice, Value, StringComparison.OrdinalIgnoreCase); }));
			AddRow(NewLabel, Editor, null);
			MySaves.Add(delegate { Save((String)Editor.SelectedItem); });
		}
	}
}
