using System;
using System.Threading;

namespace Teltevex.Client
{
	/// <summary>
	/// Ticks every tenth of a second and every second, raised from a background timer.
	/// </summary>
	public static class Timers
	{
		private static int MyTicks;
		private static readonly Timer MyTimer = new Timer(OnTick, null, 100, 100);

		/// <summary>Raised every tenth of a second.</summary>
		public static event SimpleEventHandler OnTenth;
		/// <summary>Raised every second.</summary>
		public static event SimpleEventHandler OnSecond;

		private static void OnTick(object NewState)
		{
			if (!Monitor.TryEnter(MyTimer)) { return; }
			try
			{
				SimpleEventHandler Tenth = OnTenth;
				if (Tenth != null) { Tenth(null); }
				MyTicks++;
				SimpleEventHandler Second = OnSecond;
				if (MyTicks % 10 == 0 && Second != null) { Second(null); }
			}
			catch (Exception E) { Console.WriteLine("Timers: " + E.Message); }
			finally { Monitor.Exit(MyTimer); }
		}
	}
}
