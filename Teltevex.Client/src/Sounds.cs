using System;
using System.Collections.Generic;
using System.IO;
using System.Media;

namespace Teltevex.Client
{
	/// <summary>
	/// The moments that make a sound.
	/// </summary>
	public enum SoundEvents { Alert, BUTTONDOWN, Click, DragLevel1, DragLevel2, DragLevel3, MouseDown, MouseUp, Selected, TouchDown, TouchUp }

	/// <summary>
	/// Plays a short tone for each sound event. Where the machine has no sound device, nothing is heard.
	/// </summary>
	public static class Sounds
	{
		private static readonly Dictionary<SoundEvents, byte[]> MyWaves = new Dictionary<SoundEvents, byte[]>();
		// Mono's player spins for ever on a machine without a playback device, so none is started there.
		private static readonly bool MyHasDevice = Environment.OSVersion.Platform != PlatformID.Unix || (Directory.Exists("/dev/snd") && Directory.GetFiles("/dev/snd", "pcm*p").Length > 0);

		/// <summary>
		/// Plays the tone of the event without waiting for it.
		/// </summary>
		public static void Play(SoundEvents NewEvent)
		{
			if (!MyHasDevice) { return; }
			try
			{
				byte[] Wave;
				lock (MyWaves)
				{
					if (!MyWaves.TryGetValue(NewEvent, out Wave))
					{
						switch (NewEvent)
						{
							case SoundEvents.Alert: Wave = Tone(880, 250); break;
							case SoundEvents.DragLevel1: Wave = Tone(600, 8); break;
							case SoundEvents.DragLevel2: Wave = Tone(800, 8); break;
							case SoundEvents.DragLevel3: Wave = Tone(1000, 8); break;
							case SoundEvents.Selected: Wave = Tone(1320, 60); break;
							case SoundEvents.MouseUp:
							case SoundEvents.TouchUp: Wave = Tone(1500, 15); break;
							default: Wave = Tone(2000, 15); break;
						}
						MyWaves[NewEvent] = Wave;
					}
				}
				new SoundPlayer(new MemoryStream(Wave)).Play();
			}
			catch (Exception E) { Console.WriteLine("Sound: " + E.Message); }
		}

		/// <summary>
		/// A WAV file (8 bit, mono, 22050 Hz) of a fading sine tone.
		/// </summary>
		private static byte[] Tone(int NewFrequency, int NewMilliseconds)
		{
			int Rate = 22050, Count = Rate * NewMilliseconds / 1000;
			MemoryStream Stream = new MemoryStream();
			BinaryWriter W = new BinaryWriter(Stream);
			W.Write(0x46464952); W.Write(36 + Count); W.Write(0x45564157);
			W.Write(0x20746D66); W.Write(16); W.Write((short)1); W.Write((short)1); W.Write(Rate); W.Write(Rate); W.Write((short)1); W.Write((short)8);
			W.Write(0x61746164); W.Write(Count);
			for (int i = 0; i < Count; i++) { W.Write((byte)(128 + 60 * (1 - (double)i / Count) * Math.Sin(2 * Math.PI * NewFrequency * i / Rate))); }
			W.Flush();
			return Stream.ToArray();
		}
	}
}
