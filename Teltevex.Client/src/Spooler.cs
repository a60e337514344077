using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;

namespace Teltevex.Client
{
	/// <summary>
	/// The state of the default printer: IsError when it can't print, StatusText a "~Printer…" word.
	/// </summary>
	public class SpooleInfo
	{
		/// <summary>Whether the printer can't print.</summary>
		public readonly bool IsError;
		/// <summary>The "~Printer…" word of the state, or null.</summary>
		public readonly string StatusText;

		internal SpooleInfo(bool NewIsError, string NewStatusText)
		{
			IsError = NewIsError;
			StatusText = NewStatusText;
		}
	}

	/// <summary>
	/// Watches the default printer and cancels the kiosk's print jobs queued on it (through CUPS where
	/// the machine has it).
	/// </summary>
	public static class Spooler
	{
		// Printer state reasons (CUPS keywords, any "-error" / "-report" suffix) and their words.
		private static readonly string[] MyReasons = {
			"media-jam", "PaperJam", "media-empty", "OutOfPaper", "media-needed", "OutOfPaper",
			"input-tray-missing", "PaperProblem", "output-area-full", "OutputBinFull", "door-open", "DoorOpen",
			"cover-open", "DoorOpen", "offline", "Offline", "paused", "Offline", "shutdown", "NotAvailable" };

		/// <summary>
		/// The state of the default printer.
		/// </summary>
		public static SpooleInfo GetStatus()
		{
			string Printer = DefaultPrinter();
			if (Printer == null) return new SpooleInfo(true, "~PrinterNotAvailable");
			string State;
			try
			{
				State = Run("lpstat", "-l -p \"" + Printer + "\" -a \"" + Printer + "\"");
			}
			catch
			{
				// No CUPS: the printer is there, which is all System.Drawing.Printing tells.
				return new SpooleInfo(false, null);
			}
			if (State == null) return new SpooleInfo(true, "~PrinterNotAvailable");
			foreach (string Line in State.Split('\n'))
			{
				if (!Line.Trim().StartsWith("Alerts:")) continue;
				foreach (string Reason in Line.Trim().Substring(7).Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					for (int i = 0; i < MyReasons.Length; i += 2)
					{
						if (Reason.StartsWith(MyReasons[i]) && !Reason.EndsWith("-warning")) return new SpooleInfo(true, "~Printer" + MyReasons[i + 1]);
					}
					if (Reason.EndsWith("-error")) return new SpooleInfo(true, "~PrinterUserInterventionRequired");
				}
			}
			if (State.Contains(" disabled since") || State.Contains(" not accepting")) return new SpooleInfo(true, "~PrinterOffline");
			if (State.Contains(" now printing")) return new SpooleInfo(false, "~PrinterBusy");
			return new SpooleInfo(false, null);
		}

		/// <summary>
		/// Cancels the jobs queued on the default printer: all of them, or only those waiting over 5 minutes.
		/// </summary>
		public static void Clear(bool NewAll)
		{
			string Printer = DefaultPrinter();
			if (Printer == null) return;
			try
			{
				if (NewAll)
				{
					Run("cancel", "-a \"" + Printer + "\"");
					return;
				}
				string Jobs = Run("lpstat", "-o \"" + Printer + "\"");
				if (Jobs == null) return;
				foreach (string Line in Jobs.Split('\n'))
				{
					// "PDF-3  root  1024  Mon Dec  4 19:29:08 2026"
					string[] Parts = Line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					DateTime Queued;
					if (Parts.Length >= 8 && DateTime.TryParseExact(string.Join(" ", Parts, 3, 5), "ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out Queued) && Queued.AddMinutes(5) < DateTime.Now)
					{
						Run("cancel", Parts[0]);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Cancels the jobs left waiting on the default printer for over 5 minutes.
		/// </summary>
		public static void ClearOld()
		{
			Clear(false);
		}

		private static string DefaultPrinter()
		{
			PrinterSettings Settings = new PrinterSettings();
			return string.IsNullOrEmpty(Settings.PrinterName) || !Settings.IsValid ? null : Settings.PrinterName;
		}

		// The output of a command run in the C locale, or null when it fails.
		private static string Run(string NewCommand, string NewArguments)
		{
			ProcessStartInfo Info = new ProcessStartInfo(NewCommand, NewArguments);
			Info.UseShellExecute = false;
			Info.RedirectStandardOutput = true;
			Info.RedirectStandardError = true;
			Info.EnvironmentVariables["LC_ALL"] = "C";
			using (Process Command = Process.Start(Info))
			{
				string Text = Command.StandardOutput.ReadToEnd();
				Command.StandardError.ReadToEnd();
				Command.WaitForExit();
				return Command.ExitCode == 0 ? Text : null;
			}
		}
	}
}
