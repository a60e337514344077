using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Teltevex.Client
{
	/// <summary>
	/// The words shown to visitors, by key. A language file (Language.txt in the content folder,
	/// key=text lines) replaces the built-in words. Placeholders count from {1}.
	/// </summary>
	public static class Language
	{
		private static readonly Dictionary<string, string> MyWords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Adds a word, or replaces the word kept under the key.
		/// </summary>
		public static void AddWord(string NewKey, string NewText)
		{
			lock (MyWords) { MyWords[NewKey] = NewText; }
		}

		/// <summary>
		/// Whether a word is kept under the key.
		/// </summary>
		public static bool HasWord(string NewKey)
		{
			lock (MyWords) { return MyWords.ContainsKey(NewKey); }
		}

		/// <summary>
		/// The word kept under the key, or the key itself when there is none.
		/// </summary>
		public static string Get(string NewKey)
		{
			string Text;
			lock (MyWords) { return MyWords.TryGetValue(NewKey, out Text) ? Text : NewKey; }
		}

		/// <summary>
		/// The word kept under the key with {1}, {2} ... filled by the values.
		/// </summary>
		public static string Get(string NewKey, params object[] NewValues)
		{
			string Text = Get(NewKey);
			for (int i = 0; i < NewValues.Length; i++) { Text = Text.Replace("{" + (i + 1) + "}", Convert.ToString(NewValues[i], System.Globalization.CultureInfo.InvariantCulture)); }
			return Text;
		}

		/// <summary>
		/// The word named by a text that starts with "~"; any other text is returned as it is.
		/// </summary>
		public static string Parse(string NewText)
		{
			if (NewText != null && NewText.StartsWith("~")) { return Get(NewText.Substring(1)); }
			return NewText;
		}

		/// <summary>
		/// Reads the language file, when the program has one, over the words already added.
		/// </summary>
		public static void Start()
		{
			string FileName = AppSettings.ContentFolder + "Language.txt";
			if (!AppSettings.HasLanguageFile || !File.Exists(FileName)) { return; }
			foreach (string Line in File.ReadAllLines(FileName, Encoding.UTF8))
			{
				int Index = Line.IndexOf('=');
				if (Index > 0) { AddWord(Line.Substring(0, Index).Trim(), Line.Substring(Index + 1)); }
			}
		}
	}
}
