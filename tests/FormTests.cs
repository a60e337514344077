using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Kiosk;
using Teltevex.KioskLibrary;
using Teltevex.KioskLibrary.TouchControls;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// The kiosk window's PIN pad, control panel, menu and management menu, made as Main makes it after
	/// the licence check; and the start of the built program, which the licence check ends.
	/// </summary>
	[Collection("Kiosk")]
	public class FormTests
	{
		/// <summary>A kiosk with a management menu.</summary>
		private class ManagedKiosk : StandardForm
		{
			public ManagedKiosk() : base("Managed", null, null) { }
			public override bool ManagementMenu { get { return true; } }
		}

		/// <summary>A touch on a control.</summary>
		private static void Touch(Control Target, bool Pump = true)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Target, new object[] { EventArgs.Empty });
			if (Pump) { Application.DoEvents(); }
		}

		private static Control Find(Control Parent, string Name)
		{
			return Parent.Controls.Find(Name, true).FirstOrDefault();
		}

		/// <summary>Enters the PIN on the pad; without Pump the OK leaves its messages to the loop that runs.</summary>
		private static void EnterPin(Form Kiosk, string Pin, bool Pump = true)
		{
			Touch(Find(Kiosk, "PinCorner"));
			foreach (char Digit in Pin + "K")
			{
				Touch(Find(Kiosk, Digit == 'K' ? "PinOK" : "Pin" + Digit), Pump || Digit != 'K');
			}
		}

		/// <summary>
		/// When a window with the title shows (a dialog waits for its answer), keeps its texts and answers it.
		/// </summary>
		private static string[] Answer(string Title, Action<Form> Act = null)
		{
			string[] Seen = new string[1];
			Timer Hook = new Timer { Interval = 50 };
			Hook.Tick += delegate
			{
				Form Found = Application.OpenForms.Cast<Form>().FirstOrDefault(F => F.Text == Title && F.Visible);
				if (Found == null) { return; }
				Hook.Dispose();
				Seen[0] = string.Join("\n", Found.Controls.Cast<Control>().Select(C => C.Text));
				if (Act != null) { Act(Found); } else { Found.Close(); }
			};
			Hook.Start();
			return Seen;
		}

		/// <summary>
		/// Runs the kiosk's loop as Main does, doing Step once in it; false when closing the kiosk did not end
		/// the loop and it had to be ended after 30 seconds.
		/// </summary>
		private static bool Run(Form Kiosk, Action Step)
		{
			bool Ended = true;
			Timer Go = new Timer { Interval = 100 }, Guard = new Timer { Interval = 30000 };
			Go.Tick += delegate { Go.Dispose(); Step(); };
			Guard.Tick += delegate { Guard.Dispose(); Ended = false; Application.ExitThread(); };
			Go.Start();
			Guard.Start();
			Application.Run(Kiosk);
			Guard.Dispose();
			return Ended;
		}

		[Fact]
		public void RightPinOpensControlPanelWhoseQuitEndsTheRunWrongPinDoesNothing()
		{
			string Pin = AppSettings.Pin;
			AppSettings.Pin = "2468";
			using (KioskForm Kiosk = TestKit.StartKiosk<KioskForm>())
			{
				string[] Panel = Answer("Control Panel", P => Touch(P.Controls.OfType<Button>().Single(B => B.Text == "Quit")));
				EnterPin(Kiosk, "1111");
				TestKit.WaitFor(() => false, 300);
				Assert.Null(Panel[0]);
				Assert.True(Run(Kiosk, () => EnterPin(Kiosk, "2468", false)));
				AppSettings.Pin = Pin;
				Assert.Contains("Preferences", Panel[0]);
			}
		}

		[Fact]
		public void EachMenuItemDoesItsJob()
		{
			using (KioskForm Kiosk = TestKit.StartKiosk<KioskForm>())
			{
				Func<string, MenuItem> Item = Text => Kiosk.ContextMenu.MenuItems.Cast<MenuItem>().SelectMany(M => new[] { M }.Concat(M.MenuItems.Cast<MenuItem>())).Single(M => M.Text == Text);
				string Name = AppSettings.Name;
				var Styles = Teltevex.Client.TouchGUI.Style.Values;
				Answer("Preferences", P => { Find(P, "Name").Text = "Kiosk 7"; Find(P, "Timeout").Text = "45"; Assert.NotNull(Find(P, "HomePage")); Touch(Find(P, "OK")); });
				Item("Preferences").PerformClick();
				Assert.Equal("Kiosk 7", AppSettings.Name);
				Assert.Equal(45, AppSettings.Timeout);
				AppSettings.Timeout = 0;
				AppSettings.Name = Name;

				// On a first start (no Style.txt) the dialog shows the defaults, and OK keeps them.
				File.Delete(AppSettings.ContentFolder + "Style.txt");
				typeof(Teltevex.Client.TouchGUI.Style).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				string Shown = null;
				Answer("Styles", S => { Shown = Find(S, "BackgroundColor").Text + " " + Find(S, "HorizontalPageAlignment").Text + " " + Find(S, "FillPage").Text; Find(S, "BackgroundColor").Text = "#102030"; Touch(Find(S, "OK")); });
				Item("Styles").PerformClick();
				Assert.Equal("#28384A Center False", Shown);
				Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30), Teltevex.Client.TouchGUI.Style.BackgroundColor);
				Assert.Equal("Center False False", Teltevex.Client.TouchGUI.Style.HorizontalPageAlignment + " " + Teltevex.Client.TouchGUI.Style.FillPage + " " + Teltevex.Client.TouchGUI.Style.ReversePageDragArrows);
				Teltevex.Client.TouchGUI.Style.Save(Styles);

				foreach (string[] Told in new[] { new[] { "License", "License", "not licensed" }, new[] { "About", "About", "Version" }, new[] { "Check For Updates", "Updates", "update service" }, new[] { "Help", "Help", "PIN" } })
				{
					string[] Seen = Answer(Told[1]);
					Item(Told[0]).PerformClick();
					Assert.Contains(Told[2], Seen[0]);
				}

				// With nothing on the path to open a web address, the failure is logged.
				string Path = Environment.GetEnvironmentVariable("PATH"), Log = AppSettings.ContentFolder + "Errors.log";
				long Before = File.Exists(Log) ? new FileInfo(Log).Length : 0;
				Environment.SetEnvironmentVariable("PATH", TestKit.NewFolder());
				try { Item("TELTEVEX.com").PerformClick(); }
				finally { Environment.SetEnvironmentVariable("PATH", Path); }
				Assert.Contains("TELTEVEX.com", File.ReadAllText(Log).Substring((int)Before));

				Item("Quit").PerformClick();
				Assert.True(Kiosk.IsDisposed || !Kiosk.Visible);
			}
		}

		[Fact]
		public void MenuLockTakesTheContextMenuAway()
		{
			AppSettings.MenuLock = true;
			try
			{
				using (KioskForm Kiosk = TestKit.StartKiosk<KioskForm>())
				{
					Assert.Null(Kiosk.ContextMenu);
					AppSettings.MenuLock = false;
					Assert.NotNull(Kiosk.ContextMenu);
				}
			}
			finally { AppSettings.MenuLock = false; }
		}

		[Fact]
		public void ManagementRowOpensItsEditPageAndSubmittingReturnsWithTheNewValue()
		{
			using (ManagedKiosk Kiosk = TestKit.StartKiosk<ManagedKiosk>())
			{
				Kiosk.Management.SetValue("Greeting", "Hello");
				Kiosk.ShowManagementMenu();
				Touch(Find(Kiosk.Management, "Greeting"));
				PageViewer Page = Kiosk.Controls.OfType<PageViewer>().Single();
				Assert.True(Page.Visible && !Kiosk.Management.Visible);
				MethodInfo Press = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
				foreach (char Key in "!\r")
				{
					Press.Invoke(Page, new object[] { new KeyPressEventArgs(Key) });
				}
				Assert.True(Kiosk.Management.Visible);
				Assert.Equal("Hello!", Find(Kiosk.Management, "Greeting").Text);
			}
		}

		[Fact]
		public void FirstStartNoteShowsAboveTheKiosk()
		{
			File.Delete(AppSettings.ContentFolder + "Once.txt");
			// The note waits for the kiosk window, then is seen: the screen under its text shows its colour, not the kiosk's.
			OnceForm.Show(null, false, false);
			Assert.DoesNotContain(Application.OpenForms.OfType<ErrorForm>(), Note => Note.Visible);
			using (KioskForm Kiosk = TestKit.StartKiosk<KioskForm>())
			using (Bitmap Screen = new Bitmap(1, 1))
			using (Graphics Shot = Graphics.FromImage(Screen))
			{
				bool Seen = false;
				Assert.True(Run(Kiosk, () =>
				{
					Seen = TestKit.WaitFor(() => Application.OpenForms.OfType<ErrorForm>().Any(Note =>
					{
						Shot.CopyFromScreen(Note.PointToScreen(new Point(300, 215)), Point.Empty, Screen.Size);
						return Note.Visible && Screen.GetPixel(0, 0).ToArgb() == Note.BackColor.ToArgb();
					}));
					foreach (ErrorForm Note in Application.OpenForms.OfType<ErrorForm>().ToArray()) { Note.Close(); }
					Kiosk.Close();
				}));
				Assert.True(Seen);
			}
		}

		[Fact]
		public void ASecondStartClosesTheFirstAndEndsAtTheLicenceCheck()
		{
			string Exe = Path.GetFullPath(Path.Combine(TestKit.Folder, "../../../../Teltevex.Kiosk/bin/Debug/net48/TeltevexKiosk.exe"));
			Assert.True(File.Exists(Exe), Exe);
			ProcessStartInfo Start = new ProcessStartInfo("mono", "\"" + Exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			Start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process First = Process.Start(Start))
			{
				// The first waits at its licence window (a few seconds) when the second starts.
				First.StandardOutput.ReadToEndAsync();
				while (!(First.StandardError.ReadLine() ?? "not licensed").Contains("not licensed")) { }
				using (Process Kiosk = Process.Start(Start))
				{
					var Error = Kiosk.StandardError.ReadToEndAsync();
					Kiosk.StandardOutput.ReadToEndAsync();
					bool Ended = Kiosk.WaitForExit(60000);
					if (!Ended) { Kiosk.Kill(); }
					Assert.True(Ended);
					Assert.Contains("not licensed", Error.Result);
				}
				Assert.True(First.WaitForExit(10000));
				Assert.NotEqual(0, First.ExitCode);
			}
		}
	}
}
