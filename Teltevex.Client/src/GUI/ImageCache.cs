using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// Pictures read from files or http addresses, kept in memory for the next call.
	/// </summary>
	public static class ImageCache
	{
		private static Dictionary<string, Bitmap> MyImages = new Dictionary<string, Bitmap>();

		/// <summary>The picture in the file shrunk to fit a square of Size pixels (0 for its own size), or null when it can't be read.</summary>
		public static Bitmap GetImage(string FileName, int Size = 0)
		{
			if (string.IsNullOrEmpty(FileName)) { return null; }
			try { return Get(FileName + "|" + Size, delegate { return File.ReadAllBytes(FileName); }, Size); }
			catch { return null; }
		}

		/// <summary>
		/// The picture at the address (a file or http). Keep saves a downloaded copy in the content folder when the
		/// image cache is on; Quiet gives null instead of an error when it can't be had.
		/// </summary>
		public static Bitmap GetImageFromUrl(string Url, bool Keep, bool Quiet)
		{
			try
			{
				Uri Address = new Uri(Url);
				if (Address.IsFile) { return Get(Url, delegate { return File.ReadAllBytes(Address.LocalPath); }, 0); }
				return Get(Url, delegate
				{
					string Copy = AppSettings.ContentFolder + "Images" + Path.DirectorySeparatorChar + ((uint)Url.GetHashCode()).ToString("X8") + Path.GetExtension(Address.AbsolutePath);
					bool Disk = Keep && AppSettings.HasImageCache;
					if (Disk && File.Exists(Copy)) { return File.ReadAllBytes(Copy); }
					byte[] Data;
					using (WebClient Client = new WebClient()) { Data = Client.DownloadData(Address); }
					if (Disk)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(Copy));
						File.WriteAllBytes(Copy, Data);
					}
					return Data;
				}, 0);
			}
			catch
			{
				if (Quiet) { return null; }
				throw;
			}
		}

		private static Bitmap Get(string Key, Func<byte[]> Read, int Size)
		{
			Bitmap Result;
			lock (MyImages)
			{
				if (MyImages.TryGetValue(Key, out Result)) { return Result; }
			}
			using (MemoryStream Stream = new MemoryStream(Read()))
			using (Bitmap Original = new Bitmap(Stream))
			{
				float Zoom = Size > 0 ? Math.Min(1f, Math.Min((float)Size / Original.Width, (float)Size / Original.Height)) : 1f;
				Result = new Bitmap(Math.Max(1, (int)(Original.Width * Zoom)), Math.Max(1, (int)(Original.Height * Zoom)));
				using (Graphics Canvas = Graphics.FromImage(Result))
				{
					Canvas.InterpolationMode = InterpolationMode.HighQualityBicubic;
					Canvas.DrawImage(Original, 0, 0, Result.Width, Result.Height);
				}
			}
			lock (MyImages) { MyImages[Key] = Result; }
			return Result;
		}
	}
}
