using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// The icons of menus and buttons, loaded once from the art embedded as "Teltevex.Client.GUI.Icons.(name).png";
	/// an icon whose art is missing is a blank placeholder.
	/// </summary>
	public static class Icons
	{
		private static Dictionary<Tico, Bitmap> MyIcons = new Dictionary<Tico, Bitmap>();

		/// <summary>
		/// Loads the given icons into the cache.
		/// </summary>
		public static void LoadIcons(params Tico[] NewIcons)
		{
			foreach (Tico Icon in NewIcons)
			{
				Get(Icon);
			}
		}

		internal static Bitmap Get(Tico Icon)
		{
			lock (MyIcons)
			{
				Bitmap Image;
				if (!MyIcons.TryGetValue(Icon, out Image))
				{
					Stream Art = typeof(Icons).Assembly.GetManifestResourceStream("Teltevex.Client.GUI.Icons." + Icon + ".png");
					Image = Art == null ? new Bitmap(32, 32) : new Bitmap(Art);
					MyIcons[Icon] = Image;
				}
				return Image;
			}
		}
	}
}
